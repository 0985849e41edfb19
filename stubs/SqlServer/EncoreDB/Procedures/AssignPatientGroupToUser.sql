-- Stand-in for the stored procedure AssignPatientGroupToUser (SQLite SQL; conventions in ../../README.md).
DELETE FROM UserPatientGroup WHERE UserID = @UserID AND GroupID IN (SELECT GroupID FROM PatientGroup WHERE CompanyID = @CompanyID);
INSERT INTO UserPatientGroup (UserID, GroupID, SortOrder)
SELECT @UserID, t.ID, t.rowid FROM @GenIDs t JOIN PatientGroup g ON g.GroupID = t.ID AND g.CompanyID = @CompanyID;
