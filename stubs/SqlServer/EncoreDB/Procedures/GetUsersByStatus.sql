-- Stand-in for the stored procedure GetUsersByStatus (SQLite SQL; conventions in ../../README.md).
SELECT u.UserName AS Username FROM Users u
WHERE u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
    AND (@Filter = 'All' OR (@Filter = 'Active' AND u.Deleted = 0) OR (@Filter = 'Inactive' AND u.Deleted = 1))
ORDER BY u.UserName;
