-- Stand-in for the stored procedure UpdatePatientGroups (SQLite SQL; conventions in ../../README.md).
UPDATE PatientGroup SET GroupName = @GroupName WHERE GroupID = @GroupID;
