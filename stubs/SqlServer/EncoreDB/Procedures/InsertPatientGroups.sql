-- Stand-in for the stored procedure InsertPatientGroups (SQLite SQL; conventions in ../../README.md).
INSERT INTO PatientGroup (CompanyID, GroupName) VALUES (@CompanyID, @GroupName);
