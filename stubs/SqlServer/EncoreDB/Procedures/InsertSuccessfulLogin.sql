-- Stand-in for the stored procedure InsertSuccessfulLogin (SQLite SQL; conventions in ../../README.md).
INSERT INTO LoginHistory (UserID, Username, LoginDate) VALUES (@UserID, @Username, strftime('%Y-%m-%d %H:%M:%f','now','localtime'));
