-- Stand-in for the stored procedure InsertTherapyDayStats (SQLite SQL; conventions in ../../README.md).
-- The stats go with the day's storage row (a row without day data when the day is not stored yet).
INSERT INTO TherapyDayStorage (PatientID, DayStorageDate, StatsSerializedType, StatsVersion, TherapyDayStatsData, Usage)
SELECT PatientID, DayStorageDate, StatsSerializedType, StatsVersion, TherapyDayStatsData, Usage FROM "@TherapyDayStats" WHERE true
ON CONFLICT (PatientID, DayStorageDate) DO UPDATE SET StatsSerializedType = excluded.StatsSerializedType, StatsVersion = excluded.StatsVersion,
    TherapyDayStatsData = excluded.TherapyDayStatsData, Usage = excluded.Usage;
