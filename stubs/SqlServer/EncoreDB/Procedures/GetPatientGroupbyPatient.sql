-- Stand-in for the stored procedure GetPatientGroupbyPatient (SQLite SQL; conventions in ../../README.md).
SELECT g.GroupID, g.GroupName FROM PatientGroupPatient gp JOIN PatientGroup g ON g.GroupID = gp.GroupID
WHERE gp.PatientID = @PatientID AND g.IsActive = 1 ORDER BY g.GroupName;
