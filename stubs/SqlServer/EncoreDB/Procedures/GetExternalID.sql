-- Stand-in for the stored procedure GetExternalID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT ExternalID FROM Equipment WHERE EquipmentID = @RecordID AND EquipmentTypeID = @ListTypeID
    AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @UserName)) AS "@ExternalID";
