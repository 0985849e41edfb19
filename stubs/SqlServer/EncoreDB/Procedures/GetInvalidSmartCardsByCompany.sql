-- Stand-in for the stored procedure GetInvalidSmartCardsByCompany (SQLite SQL; conventions in ../../README.md).
-- Without the image; every company when @CompanyID is NULL, open-ended when a date is NULL.
SELECT s.InvalidSmartCardID, s.PatientID, s.InteractionID, s.SmartCardDownloadProblemID, s.UnitModel, s.UnitSerial, s.DateCreated,
    s.BadChecksumSessionCount, s.DuplicateTimestampSessionCount, s.ProfileSessionCount, s.TrendSessionCount, s.GoodTherapySessionCount,
    s.DiscardedTherapySessionCount FROM InvalidSmartCard s JOIN Patient p ON p.PatientID = s.PatientID
WHERE (@CompanyID IS NULL OR p.CompanyID = @CompanyID) AND (@StartDate IS NULL OR s.DateCreated >= @StartDate)
  AND (@EndDate IS NULL OR s.DateCreated <= @EndDate)
ORDER BY s.DateCreated DESC, s.InvalidSmartCardID DESC;
