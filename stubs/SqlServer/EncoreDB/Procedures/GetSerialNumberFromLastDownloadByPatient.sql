-- Stand-in for the stored procedure GetSerialNumberFromLastDownloadByPatient (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT d.UnitSerial FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID WHERE i.PatientID = @PatientID
    ORDER BY i.InteractionTime DESC, d.InteractionID DESC LIMIT 1) AS "@SerialNumber";
