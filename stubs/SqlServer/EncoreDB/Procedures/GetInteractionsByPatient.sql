-- Stand-in for the stored procedure GetInteractionsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT i.InteractionID, i.InteractionTypeID, i.PatientID, i.InteractionTime AS InteractionDate, i.LastUpdateTime, i.CreatedBy, d.FirstSessionTime,
    d.LastSessionTime, COALESCE(d.Suspect, 0) AS "Suspect::bit", pr.PrescriptionTypeID AS "PrescriptionTypeID::int", pr.Valid AS "ValidPrescription::bit",
    qt.TemplateName AS Description, COALESCE((SELECT pc.DownloadSourceID FROM DevicePerformanceCheck pc WHERE pc.InteractionID = i.InteractionID LIMIT 1), d.DownloadSourceID) AS "PerformanceCheckSourceID::int"
FROM Interaction i LEFT JOIN Download d ON d.InteractionID = i.InteractionID LEFT JOIN Prescriptions pr ON pr.InteractionID = i.InteractionID
    LEFT JOIN (SELECT DISTINCT a.InteractionID, t.TemplateName FROM QuestionnaireAnswer a JOIN QuestionnaireQuestion q ON q.QuestionID = a.QuestionID
        JOIN QuestionnaireTemplate t ON t.QuestionnaireTemplateID = q.QuestionnaireTemplateID) qt ON qt.InteractionID = i.InteractionID
WHERE i.PatientID = @PatientID AND i.Deleted = 0
ORDER BY i.InteractionTime DESC, i.InteractionID DESC;
