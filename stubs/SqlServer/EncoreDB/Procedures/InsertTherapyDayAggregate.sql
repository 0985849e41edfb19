-- Stand-in for the stored procedure InsertTherapyDayAggregate (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO TherapyDayAggregate (PatientID, DayStorageDate, Usage, AHI, LargeLeakMinutes, ClearAirwayApnea, PeriodicBreathingMinutes,
    BlowerTimeDuration, AverageLeak, AverageCPAP, AverageEPAP, AverageIPAP, NinetyPctCPAP, NinetyPctEPAP, NinetyPctIPAP, AutoCPAPPeakAverage, Suspect)
SELECT PatientID, DayStorageDate, Usage, AHI, LargeLeakMinutes, ClearAirwayApnea, PeriodicBreathingMinutes, BlowerTimeDuration, AverageLeak,
    AverageCPAP, AverageEPAP, AverageIPAP, NinetyPctCPAP, NinetyPctEPAP, NinetyPctIPAP, AutoCPAPPeakAverage, COALESCE(Suspect, 0)
FROM "@TherapyAggregates";
