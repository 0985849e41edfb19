-- Stand-in for the stored procedure GetRemindersByUserFromCache (SQLite SQL; conventions in ../../README.md): the cache holds the same data.
EXEC GetRemindersByUser @Username = @Username, @Show = @Show, @FilterType = @FilterType, @SearchCriteria = @SearchCriteria,
    @SearchType = @SearchType, @Page = @Page, @ResultsPerPage = @ResultsPerPage, @OrderBy = @OrderBy, @SortOrder = @SortOrder, @PageCount = @PageCount OUTPUT;
