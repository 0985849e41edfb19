-- Stand-in for the stored procedure GetPatientSearchResultsFromCache (SQLite SQL; conventions in ../../README.md): the cache holds the same data.
EXEC GetPatientSearchResults @Username = @Username, @SearchType = @SearchType, @FilterValue = @FilterValue, @FilterType = @FilterType,
    @Page = @Page, @ResultsPerPage = @ResultsPerPage, @OrderBy = @OrderBy, @SortOrder = @SortOrder, @RetrieveCountsOnly = @RetrieveCountsOnly,
    @PageCount = @PageCount OUTPUT, @RecordCount = @RecordCount OUTPUT;
