-- Stand-in for the stored procedure DeleteUserByName (SQLite SQL; conventions in ../../README.md).
UPDATE Person SET Deleted = 1, DateUpdated = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE PersonID = (SELECT UserID FROM Users WHERE UserName = @name);
UPDATE Users SET Deleted = 1 WHERE UserName = @name;
