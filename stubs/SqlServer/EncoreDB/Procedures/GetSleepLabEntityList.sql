-- Stand-in for the stored procedure GetSleepLabEntityList (SQLite SQL; conventions in ../../README.md).
SELECT OfficeGUID AS OfficeGuid, OfficeName, ExternalID FROM Office
WHERE OfficeTypeID = 2 AND Deleted = 0 AND (CompanyID = @CompanyID OR OfficeID IN (SELECT SleepLabID FROM RegisteredSleepLabMapping WHERE CompanyID = @CompanyID))
ORDER BY OfficeName;
