-- Stand-in for the stored procedure UpdateEDIJobSetUserNotifiedFlag (SQLite SQL; conventions in ../../README.md).
UPDATE EDIJobSet SET UserNotified = @UserNotified, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIJobSetID = @EDIJobSetID;
