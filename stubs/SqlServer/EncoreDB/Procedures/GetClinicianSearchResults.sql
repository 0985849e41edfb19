-- Stand-in for the stored procedure GetClinicianSearchResults (SQLite SQL; conventions in ../../README.md).
SELECT ((SELECT COUNT(*) FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN PersonRole r ON r.PersonID = u.UserID AND r.RoleID = 1
    WHERE u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
    AND (p.FirstName LIKE '%' || COALESCE(@FilterValue, '') || '%' OR p.LastName LIKE '%' || COALESCE(@FilterValue, '') || '%'))
    + @ResultsPerPage - 1) / @ResultsPerPage AS "@PageCount";
SELECT u.UserID, u.UserName, u.Deleted, p.FirstName, p.LastName, p.Registered, o.OfficeName
FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN PersonRole r ON r.PersonID = u.UserID AND r.RoleID = 1 LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
    AND (p.FirstName LIKE '%' || COALESCE(@FilterValue, '') || '%' OR p.LastName LIKE '%' || COALESCE(@FilterValue, '') || '%')
ORDER BY CASE WHEN @SortOrder LIKE 'desc%' THEN NULL ELSE CASE @OrderBy WHEN 'FirstName' THEN p.FirstName WHEN 'UserName' THEN u.UserName WHEN 'OfficeName' THEN o.OfficeName ELSE p.LastName END END,
    CASE WHEN @SortOrder LIKE 'desc%' THEN CASE @OrderBy WHEN 'FirstName' THEN p.FirstName WHEN 'UserName' THEN u.UserName WHEN 'OfficeName' THEN o.OfficeName ELSE p.LastName END END DESC
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
