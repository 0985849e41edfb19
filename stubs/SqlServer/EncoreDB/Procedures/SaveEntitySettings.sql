-- Stand-in for the stored procedure SaveEntitySettings (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO EntitySettingValue (EntityHierarchyLevelID, EntityID, EntitySettingDefinitionID, Value)
SELECT EntityHierarchyLevelID, EntityID, EntitySettingDefinitionID, COALESCE(IntValue, SmallIntValue, TinyIntValue, BitValue, StringValue, DateTimeValue)
FROM "@tblEntitySettingValuesNonVariant";
