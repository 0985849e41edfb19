-- Stand-in for the stored procedure GetPatientGroupsByID (SQLite SQL; conventions in ../../README.md).
SELECT GroupID, GroupName, IsActive FROM PatientGroup WHERE GroupID = @GroupID;
