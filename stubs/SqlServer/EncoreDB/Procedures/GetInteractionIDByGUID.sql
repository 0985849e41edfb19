-- Stand-in for the stored procedure GetInteractionIDByGUID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT InteractionID FROM Interaction WHERE InteractionGUID = @InteractionGUID) AS "@InteractionID";
