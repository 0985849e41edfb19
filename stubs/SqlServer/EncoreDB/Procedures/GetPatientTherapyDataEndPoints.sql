-- Stand-in for the stored procedure GetPatientTherapyDataEndPoints (SQLite SQL; conventions in ../../README.md).
-- Modem calls are the patient's downloads; therapy dates the days with usage.
SELECT (SELECT MIN(i.InteractionTime) FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID WHERE i.PatientID = @PatientID AND i.Deleted = 0) AS "@FirstModemCall",
    (SELECT MAX(i.InteractionTime) FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID WHERE i.PatientID = @PatientID AND i.Deleted = 0) AS "@LastModemCall",
    (SELECT MIN(DayStorageDate) FROM TherapyDayAggregate WHERE PatientID = @PatientID AND Usage > 0) AS "@FirstTherapyDate",
    (SELECT MAX(DayStorageDate) FROM TherapyDayAggregate WHERE PatientID = @PatientID AND Usage > 0) AS "@LastTherapyDate";
