-- Stand-in for the stored procedure GetInvalidSmartCardByID (SQLite SQL; conventions in ../../README.md).
SELECT s.InvalidSmartCardID, s.PatientID, s.InteractionID, s.SmartCardDownloadProblemID, s.UnitModel, s.UnitSerial, s.DateCreated,
    s.BadChecksumSessionCount, s.DuplicateTimestampSessionCount, s.ProfileSessionCount, s.TrendSessionCount, s.GoodTherapySessionCount,
    s.DiscardedTherapySessionCount, s.SmartCardImage FROM InvalidSmartCard s WHERE s.InvalidSmartCardID = @InvalidSmartCardID;
