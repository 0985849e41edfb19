-- Stand-in for the stored procedure GetUsersByRole (SQLite SQL; conventions in ../../README.md).
SELECT u.UserID, u.UserName, u.Deleted, p.FirstName, p.LastName, p.Registered, o.OfficeTypeID AS OfficeTypeId, o.OfficeName
FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN PersonRole r ON r.PersonID = u.UserID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE r.RoleID = @roleID AND u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY p.LastName, p.FirstName;
