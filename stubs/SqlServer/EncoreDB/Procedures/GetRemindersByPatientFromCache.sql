-- Stand-in for the stored procedure GetRemindersByPatientFromCache (SQLite SQL; conventions in ../../README.md): the cache holds the same data.
EXEC GetRemindersByPatient @Username = @Username, @PatientID = @PatientID, @Show = @Show, @Page = @Page, @ResultsPerPage = @ResultsPerPage,
    @OrderBy = @OrderBy, @SortOrder = @SortOrder, @PageCount = @PageCount OUTPUT;
