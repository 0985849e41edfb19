-- Stand-in for the stored procedure GetPasswordFromHistory (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM PasswordHistory h JOIN Users u ON u.UserID = h.UserID WHERE u.UserName = @username AND h.Password = @password) AS "@passwordexists";
