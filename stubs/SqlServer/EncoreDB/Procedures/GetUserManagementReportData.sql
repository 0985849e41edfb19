-- Stand-in for the stored procedure GetUserManagementReportData (SQLite SQL; conventions in ../../README.md).
SELECT u.UserName, p.FirstName, p.LastName, o.OfficeName, CASE WHEN u.Locked = 1 THEN 'Locked' ELSE 'Unlocked' END AS Status,
    CASE WHEN u.Deleted = 1 THEN 'No' ELSE 'Yes' END AS Active,
    CASE u.PatientAccessFilter WHEN 0 THEN 'Open' WHEN 1 THEN 'Office' WHEN 2 THEN 'Mine' WHEN 3 THEN 'Restricted' END AS UserAccessFilter,
    (SELECT group_concat(r.Description, ', ') FROM PersonRole pr JOIN Role r ON r.RoleID = pr.RoleID WHERE pr.PersonID = u.UserID) AS Description,
    (SELECT COUNT(*) FROM UserPatients up WHERE up.UserID = u.UserID) AS "AssignedPatients::int",
    (SELECT MAX(lh.LoginDate) FROM LoginHistory lh WHERE lh.UserID = u.UserID) AS "LastLogIn::datetime", u.ExternalID
FROM Users u LEFT JOIN Person p ON p.PersonID = u.UserID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @UserName)
ORDER BY u.UserName;
