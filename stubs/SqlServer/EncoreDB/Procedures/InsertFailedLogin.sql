-- Stand-in for the stored procedure InsertFailedLogin (SQLite SQL; conventions in ../../README.md).
INSERT INTO FailedLogin (Username, AttemptDate) VALUES (@Username, strftime('%Y-%m-%d %H:%M:%f','now'));
