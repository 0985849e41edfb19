-- Stand-in for the stored procedure ReassignInteractionByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM Interaction WHERE InteractionID = @InteractionID AND PatientID = @FromPatientID)
    THEN 'Interaction ' || @InteractionID || ' does not belong to patient ' || @FromPatientID END AS "@ERROR";
UPDATE Interaction SET PatientID = @ToPatientID, CompanyID = COALESCE((SELECT CompanyID FROM Patient WHERE PatientID = @ToPatientID), CompanyID),
    LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE InteractionID = @InteractionID;
