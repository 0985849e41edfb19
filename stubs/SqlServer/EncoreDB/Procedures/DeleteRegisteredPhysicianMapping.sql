-- Stand-in for the stored procedure DeleteRegisteredPhysicianMapping (SQLite SQL; conventions in ../../README.md).
DELETE FROM RegisteredPhysicianMapping WHERE CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND PhysicianID = @PhysicianID;
