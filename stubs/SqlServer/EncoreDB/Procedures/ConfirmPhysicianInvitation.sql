-- Stand-in for the stored procedure ConfirmPhysicianInvitation (SQLite SQL; conventions in ../../README.md).
UPDATE PhysicianInvitation SET Confirmed = 1, Deleted = 1 WHERE InvitationGUID = @InvitationGUID;
