-- Stand-in for the stored procedure SetEDIEntityJobPriority (SQLite SQL; conventions in ../../README.md).
UPDATE EDIEntityJob SET Priority = @Priority, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIEntityJobID = @EDIEntityJobID;
