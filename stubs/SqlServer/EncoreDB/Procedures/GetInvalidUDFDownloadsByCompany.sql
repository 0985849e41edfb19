-- Stand-in for the stored procedure GetInvalidUDFDownloadsByCompany (SQLite SQL; conventions in ../../README.md).
-- Without the image; every company when @CompanyID is NULL, open-ended when a date is NULL.
SELECT u.InvalidUDFDownloadID, u.PatientID, u.InteractionID, u.UnitSerial, u.UnitModel, u.DeviceFirmwareVersion, u.DateCreated,
    u.UDFDownloadFailureReasonID, u.TotalSessionCount FROM InvalidUDFDownload u JOIN Patient p ON p.PatientID = u.PatientID
WHERE (@CompanyID IS NULL OR p.CompanyID = @CompanyID) AND (@StartDate IS NULL OR u.DateCreated >= @StartDate)
  AND (@EndDate IS NULL OR u.DateCreated <= @EndDate)
ORDER BY u.DateCreated DESC, u.InvalidUDFDownloadID DESC;
