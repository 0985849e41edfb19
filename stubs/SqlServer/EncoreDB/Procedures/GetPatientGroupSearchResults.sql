-- Stand-in for the stored procedure GetPatientGroupSearchResults (SQLite SQL; conventions in ../../README.md).
SELECT (COUNT(*) + @ResultsPerPage - 1) / @ResultsPerPage AS "@PageCount" FROM PatientGroup
WHERE CompanyID = @CompanyID AND IsActive = 1 AND GroupName LIKE '%' || COALESCE(@FilterValue, '') || '%';
SELECT GroupID, GroupName FROM PatientGroup
WHERE CompanyID = @CompanyID AND IsActive = 1 AND GroupName LIKE '%' || COALESCE(@FilterValue, '') || '%'
ORDER BY CASE WHEN @SortOrder LIKE 'desc%' THEN NULL WHEN @OrderBy = 'GroupID' THEN GroupID ELSE GroupName END,
    CASE WHEN @SortOrder LIKE 'desc%' THEN CASE WHEN @OrderBy = 'GroupID' THEN GroupID ELSE GroupName END END DESC
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
