-- Stand-in for the stored procedure RenewToken (SQLite SQL; conventions in ../../README.md).
UPDATE AuthenticationToken SET DeltaExpire = CAST(@DeltaExpire AS INTEGER),
    ExpireDate = strftime('%Y-%m-%d %H:%M:%f','now','localtime','+' || CAST(@DeltaExpire AS INTEGER) || ' minutes') WHERE Token = @Token;
