-- Stand-in for the stored procedure SR.DeactivateOldOutreach (SQLite SQL; conventions in ../../README.md).
-- Every active outreach of a patient older than one of the listed outreaches of that patient is deactivated.
UPDATE SRPatientOutreach SET IsActive = 0
WHERE IsActive = 1 AND EXISTS (
    SELECT 1 FROM "@NewOutreachOutcome" n JOIN SRPatientOutreach nw ON nw.PatientOutreachGUID = n.PatientOutreachID
    WHERE nw.PatientID = SRPatientOutreach.PatientID AND nw.PatientOutreachID > SRPatientOutreach.PatientOutreachID);
