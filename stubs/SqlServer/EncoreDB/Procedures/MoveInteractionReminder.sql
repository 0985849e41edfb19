-- Stand-in for the stored procedure MoveInteractionReminder (SQLite SQL; conventions in ../../README.md).
-- @NewInteractionID arrives as text.
UPDATE InteractionReminderResolution SET InteractionID = CAST(@NewInteractionID AS INTEGER)
WHERE InteractionID = (SELECT InteractionID FROM Interaction WHERE InteractionGUID = @OldInteractionGUID AND CompanyID = @CompanyID);
