-- Stand-in for the stored procedure DeletePatientGroups (SQLite SQL; conventions in ../../README.md).
DELETE FROM UserPatientGroup WHERE GroupID = (SELECT GroupID FROM PatientGroup WHERE GroupID = @GroupID AND CompanyID = @CompanyID);
DELETE FROM PatientGroup WHERE GroupID = @GroupID AND CompanyID = @CompanyID;
