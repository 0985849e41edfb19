-- Stand-in for the stored procedure GetRule (SQLite SQL; conventions in ../../README.md).
SELECT AuthorizationRuleID, Description, Expression FROM AuthorizationRule WHERE Description = @name AND AccessLevelID = @AccessLevelID;
