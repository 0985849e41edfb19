-- Stand-in for the stored procedure GetPatientsByUserID (SQLite SQL; conventions in ../../README.md).
SELECT pa.PatientID, p.FirstName, p.LastName, pa.PatientUUID
FROM UserPatients up JOIN Patient pa ON pa.PatientID = up.PatientID JOIN Person p ON p.PersonID = pa.PatientID
WHERE up.UserID = @UserID
ORDER BY p.LastName, p.FirstName;
