-- Stand-in for the stored procedure SetEDIEntityJobInteractionDataSuccess (SQLite SQL; conventions in ../../README.md).
UPDATE EDIEntityJob SET AllInteractionDataSuccessful = @Success, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIEntityJobID = @EDIEntityJobID;
