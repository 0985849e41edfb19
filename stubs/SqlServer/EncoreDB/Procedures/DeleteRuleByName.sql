-- Stand-in for the stored procedure DeleteRuleByName (SQLite SQL; conventions in ../../README.md).
DELETE FROM AuthorizationRule WHERE Description = @Description;
