-- Stand-in for the stored procedure InsertTherapyDayStorage (SQLite SQL; conventions in ../../README.md).
INSERT INTO TherapyDayStorage (PatientID, DayStorageDate, TherapyDayStorageData, CompressionTypeID, Suspect)
SELECT PatientID, DayStorageDate, TherapyDayStorageData, CompressionTypeID, COALESCE(Suspect, 0) FROM "@TherapyDayStorage" WHERE true
ON CONFLICT (PatientID, DayStorageDate) DO UPDATE SET TherapyDayStorageData = excluded.TherapyDayStorageData,
    CompressionTypeID = excluded.CompressionTypeID, Suspect = excluded.Suspect;
