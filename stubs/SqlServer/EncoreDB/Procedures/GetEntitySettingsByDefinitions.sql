-- Stand-in for the stored procedure GetEntitySettingsByDefinitions (SQLite SQL; conventions in ../../README.md).
-- The entity's own values; with @SupremeSettings = 0 an office also gets its company's values for the settings it does not hold.
SELECT v.EntityID, v.EntitySettingDefinitionID, v.EntityHierarchyLevelID AS "Level::tinyint", v.Value
FROM EntitySettingValue v
WHERE v.EntitySettingDefinitionID IN (SELECT ID FROM "@tblSettingDefinitionIDs")
  AND ((v.EntityHierarchyLevelID = @HierarchyLevelID AND v.EntityID = @EntityID)
    OR (@SupremeSettings = 0 AND @HierarchyLevelID = 3 AND v.EntityHierarchyLevelID = 2
        AND v.EntityID = (SELECT CompanyID FROM Office WHERE OfficeID = @EntityID)
        AND NOT EXISTS (SELECT 1 FROM EntitySettingValue o WHERE o.EntityHierarchyLevelID = 3 AND o.EntityID = @EntityID
                        AND o.EntitySettingDefinitionID = v.EntitySettingDefinitionID)));
