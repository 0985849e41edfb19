-- Stand-in for the stored procedure UpdateTherapySplitDayStorage (SQLite SQL; conventions in ../../README.md).
UPDATE TherapySplitDayStorage SET
    TherapyDayStorageData = (SELECT t.TherapyDayStorageData FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapySplitDayStorage.PatientID AND t.DayStorageDate = TherapySplitDayStorage.DayStorageDate),
    Version = (SELECT t.Version FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapySplitDayStorage.PatientID AND t.DayStorageDate = TherapySplitDayStorage.DayStorageDate),
    SerializedType = (SELECT t.SerializedType FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapySplitDayStorage.PatientID AND t.DayStorageDate = TherapySplitDayStorage.DayStorageDate),
    CompressionTypeID = (SELECT t.CompressionTypeID FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapySplitDayStorage.PatientID AND t.DayStorageDate = TherapySplitDayStorage.DayStorageDate)
WHERE EXISTS (SELECT 1 FROM "@TherapyDayStorage" t WHERE t.PatientID = TherapySplitDayStorage.PatientID AND t.DayStorageDate = TherapySplitDayStorage.DayStorageDate);
