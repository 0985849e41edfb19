-- Stand-in for the stored procedure GetSystemFieldDefinitions (SQLite SQL; conventions in ../../README.md).
SELECT f.SystemFieldsID, f.UILabel, COALESCE(c.IsRequired, 0) AS "IsRequired::bit"
FROM SystemFields f LEFT JOIN CompanySystemFields c ON c.SystemFieldsID = f.SystemFieldsID AND c.CompanyID = @CompanyID
WHERE f.FieldNameSpaceID = @FieldNameSpaceID ORDER BY f.SystemFieldsID;
