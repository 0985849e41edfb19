-- Stand-in for the stored procedure DeletePhysician (SQLite SQL; conventions in ../../README.md).
UPDATE Person SET Deleted = 1, DateUpdated = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE PersonID = @PhysicianID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
