-- Stand-in for the stored procedure UpdateTherapyDayStorage (SQLite SQL; conventions in ../../README.md).
UPDATE TherapyDayStorage SET
    TherapyDayStorageData = (SELECT t.TherapyDayStorageData FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapyDayStorage.PatientID AND t.DayStorageDate = TherapyDayStorage.DayStorageDate),
    CompressionTypeID = (SELECT t.CompressionTypeID FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapyDayStorage.PatientID AND t.DayStorageDate = TherapyDayStorage.DayStorageDate)
WHERE EXISTS (SELECT 1 FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapyDayStorage.PatientID AND t.DayStorageDate = TherapyDayStorage.DayStorageDate);
