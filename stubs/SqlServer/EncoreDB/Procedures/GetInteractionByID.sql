-- Stand-in for the stored procedure GetInteractionByID (SQLite SQL; conventions in ../../README.md).
SELECT InteractionGUID, PatientID FROM Interaction WHERE InteractionID = @InteractionID;
