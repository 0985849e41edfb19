-- Stand-in for the stored procedure InsertInvalidSmartCard (SQLite SQL; conventions in ../../README.md).
INSERT INTO InvalidSmartCard (PatientID, InteractionID, SmartCardDownloadProblemID, UnitModel, UnitSerial, BadChecksumSessionCount,
    DuplicateTimestampSessionCount, ProfileSessionCount, TrendSessionCount, GoodTherapySessionCount, DiscardedTherapySessionCount, SmartCardImage, DateCreated)
VALUES (@PatientID, @InteractionID, @SmartCardDownloadProblemID, @UnitModel, @UnitSerial, @BadChecksumSessionCount, @DuplicateTimestampSessionCount,
    @ProfileSessionCount, @TrendSessionCount, @GoodTherapySessionCount, @DiscardedTherapySessionCount, @SmartCardImage, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
