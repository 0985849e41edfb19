-- Stand-in for the stored procedure UnauthorizePhysician (SQLite SQL; conventions in ../../README.md).
DELETE FROM AuthorizedPhysician WHERE PhysicianID = @UserID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
