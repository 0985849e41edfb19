-- Stand-in for the stored procedure GetPatientIDByInteraction (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PatientID FROM Interaction WHERE InteractionID = @InteractionID) AS "@PatientID";
