-- Stand-in for the stored procedure AuthorizePhysician (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO AuthorizedPhysician (CompanyID, PhysicianID, AuthorizedBy)
SELECT CompanyID, @UserID, @Username FROM Users WHERE UserName = @Username;
