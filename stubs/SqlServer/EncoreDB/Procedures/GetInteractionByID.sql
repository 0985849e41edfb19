-- Stand-in for the stored procedure GetInteractionByID (SQLite SQL; conventions in ../../README.md).
SELECT InteractionID, InteractionGUID, PatientID, CompanyID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy
FROM Interaction WHERE InteractionID = @InteractionID;
