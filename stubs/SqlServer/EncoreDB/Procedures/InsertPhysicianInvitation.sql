-- Stand-in for the stored procedure InsertPhysicianInvitation (SQLite SQL; conventions in ../../README.md).
SELECT NEWID() AS "@InvitationGUID";
INSERT INTO PhysicianInvitation (InvitationGUID, InviterUserID, CompanyID, PhysicianEmail, EmailText, DateCreated)
SELECT @InvitationGUID, UserID, CompanyID, @PhysicianEmail, @EmailText, strftime('%Y-%m-%d %H:%M:%f','now','localtime') FROM Users WHERE UserName = @Username;
SELECT CASE WHEN changes() = 0 THEN 'No user ' || COALESCE(@Username, 'NULL') || ' to send the invitation.' END AS "@ERROR";
