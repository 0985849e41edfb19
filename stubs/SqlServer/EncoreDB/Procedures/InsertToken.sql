-- Stand-in for the stored procedure InsertToken (SQLite SQL; conventions in ../../README.md).
INSERT INTO AuthenticationToken (Token, WebServiceID, Username, MachineID, CreateDate, ExpireDate, DeltaExpire)
VALUES (@Token, @WebServiceID, @Username, @MachineID, strftime('%Y-%m-%d %H:%M:%f','now','localtime'), strftime('%Y-%m-%d %H:%M:%f','now','localtime','+' || @DeltaExpire || ' minutes'), @DeltaExpire);
