-- Stand-in for the stored procedure SR.DeletePatientInfoEntryUsingOfficeGUID (SQLite SQL; conventions in ../../README.md).
DELETE FROM SRPatientInfoEntry WHERE CompanyID = @CompanyID AND PatientID IN (
    SELECT p.PatientID FROM vSRPatient p WHERE p.CompanyID = @CompanyID AND p.OfficeID IN (SELECT o.OfficeID FROM Office o WHERE o.OfficeGUID IN (SELECT ID FROM "@OfficeGUIDs")));
