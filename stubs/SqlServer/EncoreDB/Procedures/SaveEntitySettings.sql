-- Stand-in for the stored procedure SaveEntitySettings (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO EntitySettingValue (EntityHierarchyLevelID, EntityID, EntitySettingDefinitionID, Value)
SELECT EntityHierarchyLevelID, EntityID, EntitySettingDefinitionID, COALESCE(SQL_VARIANT(IntValue, 'int'), SQL_VARIANT(SmallIntValue, 'smallint'),
    SQL_VARIANT(TinyIntValue, 'tinyint'), SQL_VARIANT(BitValue, 'bit'), SQL_VARIANT(StringValue, 'nvarchar(4000)'), SQL_VARIANT(DateTimeValue, 'datetime'))
FROM "@tblEntitySettingValuesNonVariant";
