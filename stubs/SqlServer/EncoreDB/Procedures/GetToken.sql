-- Stand-in for the stored procedure GetToken (SQLite SQL; conventions in ../../README.md).
SELECT COALESCE(@WebServiceID, (SELECT WebServiceID FROM WebService WHERE Description = @Description AND Version = @Version)) AS "@ServiceID";
SELECT t.Token, t.Username, t.CreateDate, t.ExpireDate, strftime('%Y-%m-%d %H:%M:%f','now','localtime') AS "CurrentDate::datetime", t.DeltaExpire, t.MachineID, t.WebServiceID AS WebServiceId
FROM AuthenticationToken t
WHERE t.Token = (SELECT s.Token FROM AuthenticationToken s WHERE s.WebServiceID = @ServiceID AND s.Locked = 0 AND s.ExpireDate > strftime('%Y-%m-%d %H:%M:%f','now','localtime')
    AND ((@Token IS NOT NULL AND s.Token = @Token) OR (@Token IS NULL AND s.MachineID = @MachineID)) ORDER BY s.CreateDate DESC LIMIT 1)
ORDER BY t.WebServiceID;
