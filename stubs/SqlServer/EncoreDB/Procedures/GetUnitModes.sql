-- Stand-in for the stored procedure GetUnitModes (SQLite SQL; conventions in ../../README.md).
SELECT UnitModeID, Description FROM UnitMode ORDER BY UnitModeID;
