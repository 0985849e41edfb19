-- Stand-in for the stored procedure GetUserAccessLevelByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT COALESCE((SELECT a.AccessLevelID FROM PatientAccessLevel a JOIN Users u ON u.UserID = a.UserID WHERE u.UserName = @UserName AND a.PatientID = @PatientID),
    CASE WHEN (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID) = (SELECT CompanyID FROM Users WHERE UserName = @UserName) THEN 2 ELSE 0 END)
    AS "@AccessLevelID";
