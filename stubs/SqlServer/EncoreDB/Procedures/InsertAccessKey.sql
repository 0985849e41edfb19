-- Stand-in for the stored procedure InsertAccessKey (SQLite SQL; conventions in ../../README.md).
INSERT INTO AccessKey (Username, AccessKeyValue, CreateDate, ExpirationDate) VALUES (@Username, @AccessKey, @CreatedDate, @ExpirationDate);
SELECT last_insert_rowid() AS "@AccessKeyID";
