-- Stand-in for the stored procedure ExternalIDExists (SQLite SQL; conventions in ../../README.md).
-- Another live item of the list type in the company (given, else the user's) already has the external id.
SELECT COUNT(*) AS "@ExistsFlag" FROM Equipment
WHERE ExternalID = @ExternalID AND EquipmentTypeID = @ListTypeID AND EquipmentID <> COALESCE(@RecordID, 0) AND Deleted = 0
  AND CompanyID = COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @UserName));
