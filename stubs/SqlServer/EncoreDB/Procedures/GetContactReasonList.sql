-- Stand-in for the stored procedure GetContactReasonList (SQLite SQL; conventions in ../../README.md).
SELECT ContactReasonID, Description FROM ContactReason
WHERE CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND Deleted = 0
ORDER BY Description;
