-- Stand-in for the stored procedure GetUnitModeIDByModeAndAttribute (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT UnitModeID FROM UnitMode WHERE Mode = @Mode AND COALESCE(Attribute, '') = COALESCE(@Attribute, '')) AS "@UnitModeID";
