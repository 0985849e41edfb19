-- Stand-in for the stored procedure DeleteAggregateDataByPatient (SQLite SQL; conventions in ../../README.md).
DELETE FROM TherapyDayAggregate WHERE PatientID = @PatientID;
