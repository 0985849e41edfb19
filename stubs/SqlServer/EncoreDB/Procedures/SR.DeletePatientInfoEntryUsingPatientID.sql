-- Stand-in for the stored procedure SR.DeletePatientInfoEntryUsingPatientID (SQLite SQL; conventions in ../../README.md).
DELETE FROM SRPatientInfoEntry WHERE PatientID IN (SELECT ID FROM "@PatientIDs");
