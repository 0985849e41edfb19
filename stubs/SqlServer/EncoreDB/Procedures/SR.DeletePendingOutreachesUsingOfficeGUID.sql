-- Stand-in for the stored procedure SR.DeletePendingOutreachesUsingOfficeGUID (SQLite SQL; conventions in ../../README.md).
-- A pending outreach is an active one that has no outcome yet.
DELETE FROM SRPatientOutreach WHERE CompanyID = @CompanyID AND IsActive = 1 AND OutreachOutcomeID = 0 AND PatientID IN (
    SELECT p.PatientID FROM vSRPatient p WHERE p.CompanyID = @CompanyID AND p.OfficeID IN (SELECT o.OfficeID FROM Office o WHERE o.OfficeGUID IN (SELECT ID FROM "@OfficeGUIDs")));
