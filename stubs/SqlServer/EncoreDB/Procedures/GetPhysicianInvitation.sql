-- Stand-in for the stored procedure GetPhysicianInvitation (SQLite SQL; conventions in ../../README.md).
SELECT InviterUserID, CompanyID, PhysicianEmail, EmailText, DateCreated, Deleted FROM PhysicianInvitation WHERE InvitationGUID = @InvitationGUID;
