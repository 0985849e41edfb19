-- Stand-in for the stored procedure TransferPhysicianAssignments (SQLite SQL; conventions in ../../README.md).
UPDATE Patient SET SleepDrID = @toPhysicianId WHERE SleepDrID = @fromPhysicianId AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
UPDATE Patient SET PcpID = @toPhysicianId WHERE PcpID = @fromPhysicianId AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
