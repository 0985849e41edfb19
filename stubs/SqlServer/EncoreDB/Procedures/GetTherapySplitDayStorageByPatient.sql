-- Stand-in for the stored procedure GetTherapySplitDayStorageByPatient (SQLite SQL; conventions in ../../README.md).
SELECT PatientID, InteractionID, DayStorageDate, TherapyDayStorageData, Version, SerializedType, CompressionTypeID, DuplicateTypeID, UpdateStoredAsDuplicate
FROM TherapySplitDayStorage WHERE PatientID = @PatientID ORDER BY DayStorageDate;
