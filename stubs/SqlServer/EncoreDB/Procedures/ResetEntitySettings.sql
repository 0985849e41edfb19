-- Stand-in for the stored procedure ResetEntitySettings (SQLite SQL; conventions in ../../README.md).
DELETE FROM EntitySettingValue
WHERE EntityHierarchyLevelID = @HierarchyLevelID AND EntityID = @EntityID
  AND EntitySettingDefinitionID IN (SELECT ID FROM "@tblSettingDefinitionIDs");
