-- Stand-in for the stored procedure InsertRegisteredPhysicianMapping (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO RegisteredPhysicianMapping (CompanyID, PhysicianID, CreatedBy) SELECT (SELECT CompanyID FROM Users WHERE UserName = @Username), @PhysicianID, @Username;
