-- Stand-in for the stored procedure GetWaveFormDataDaysByPatient (SQLite SQL; conventions in ../../README.md).
-- Days (of the sessions' start) on which the patient has waveform data.
SELECT DISTINCT date(s.StartTime) || ' 00:00:00.000' AS "WaveFormDataDayDate::datetime"
FROM DeviceSessions s
WHERE s.PatientID = @PatientID
    AND EXISTS (SELECT 1 FROM EncoreWarehouse.WaveForms w JOIN Interaction i ON i.InteractionID = w.InteractionID
                WHERE i.PatientID = s.PatientID AND w.AppSessionID = s.AppSessionID)
ORDER BY 1;
