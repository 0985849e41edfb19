-- Stand-in for the stored procedure ChangePasswordByName (SQLite SQL; conventions in ../../README.md).
UPDATE Users SET Password = @password, LastPasswordChange = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE UserName = @name;
INSERT INTO PasswordHistory (UserID, Password, DateChanged) SELECT UserID, @password, strftime('%Y-%m-%d %H:%M:%f','now','localtime') FROM Users WHERE UserName = @name;
