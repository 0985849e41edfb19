-- Stand-in for the stored procedure GetModeAndAttributeByID (SQLite SQL; conventions in ../../README.md).
SELECT Mode, Attribute FROM UnitMode WHERE UnitModeID = @UnitModeID;
