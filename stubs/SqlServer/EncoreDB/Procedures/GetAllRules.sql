-- Stand-in for the stored procedure GetAllRules (SQLite SQL; conventions in ../../README.md).
SELECT AuthorizationRuleID, Description, Expression FROM AuthorizationRule WHERE AccessLevelID = @AccessLevelID ORDER BY AuthorizationRuleID;
