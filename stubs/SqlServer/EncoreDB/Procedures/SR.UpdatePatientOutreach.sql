-- Stand-in for the stored procedure SR.UpdatePatientOutreach (SQLite SQL; conventions in ../../README.md).
-- Saves outreaches: a GUID not stored yet (an empty one takes the row's PatientOutreachIdentity) inserts, else updates.
-- One row per outreach comes back, saying whether it is new and whether its outcome changed.
SELECT t.PatientID AS "PatientID::int", t.CompanyID AS "CompanyID::int", CASE WHEN IFNULL(t.PatientOutreachGUID, '00000000-0000-0000-0000-000000000000') = '00000000-0000-0000-0000-000000000000' THEN t.PatientOutreachIdentity ELSE t.PatientOutreachGUID END AS PatientOutreachGUID,
    (po.PatientOutreachID IS NULL) AS "IsNewOutreach::bit", IFNULL(t.OutreachOutcomeID, 0) AS "OutreachOutcomeID::int",
    (IFNULL(t.OutreachOutcomeID, 0) <> IFNULL(po.OutreachOutcomeID, 0)) AS "HasOutcomeChanged::bit",
    COALESCE(t.OutComeGeneratorID, po.OutComeGeneratorID) AS "OutComeGeneratorID::int"
FROM "@PatientOutreach" t
LEFT JOIN SRPatientOutreach po ON po.PatientOutreachGUID = t.PatientOutreachGUID;
UPDATE SRPatientOutreach SET
    EligibilityDate = COALESCE(t.EligibilityDate, SRPatientOutreach.EligibilityDate), IsActive = COALESCE(t.IsActive, SRPatientOutreach.IsActive),
    OutreachOutcomeID = IFNULL(t.OutreachOutcomeID, 0), OutComeGeneratorID = t.OutComeGeneratorID, OutcomeDate = t.OutcomeDate,
    OutreachContactStatusID = COALESCE(t.OutreachContactStatusID, SRPatientOutreach.OutreachContactStatusID),
    VoicePhone = COALESCE(t.VoicePhone, SRPatientOutreach.VoicePhone),
    NumAttempts = SRPatientOutreach.NumAttempts + (t.OutreachContactStatusID IS NOT NULL)
FROM "@PatientOutreach" t
WHERE t.PatientOutreachGUID = SRPatientOutreach.PatientOutreachGUID;
INSERT INTO SRPatientOutreach (PatientOutreachGUID, PatientID, CompanyID, EligibilityDate, IsActive, OutreachOutcomeID, OutComeGeneratorID,
    OutcomeDate, OutreachContactStatusID, VoicePhone, NumAttempts, DateCreated)
SELECT CASE WHEN IFNULL(t.PatientOutreachGUID, '00000000-0000-0000-0000-000000000000') = '00000000-0000-0000-0000-000000000000' THEN t.PatientOutreachIdentity ELSE t.PatientOutreachGUID END, t.PatientID, t.CompanyID, t.EligibilityDate, IFNULL(t.IsActive, 1), IFNULL(t.OutreachOutcomeID, 0),
    t.OutComeGeneratorID, t.OutcomeDate, t.OutreachContactStatusID, t.VoicePhone, (t.OutreachContactStatusID IS NOT NULL), strftime('%Y-%m-%d %H:%M:%f', 'now')
FROM "@PatientOutreach" t
WHERE NOT EXISTS (SELECT 1 FROM SRPatientOutreach po WHERE po.PatientOutreachGUID = t.PatientOutreachGUID);
