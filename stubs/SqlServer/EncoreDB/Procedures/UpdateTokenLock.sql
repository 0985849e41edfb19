-- Stand-in for the stored procedure UpdateTokenLock (SQLite SQL; conventions in ../../README.md).
UPDATE AuthenticationToken SET Locked = @Locked WHERE Token = @Token;
