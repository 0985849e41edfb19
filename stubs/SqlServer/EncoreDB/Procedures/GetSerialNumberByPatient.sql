-- Stand-in for the stored procedure GetSerialNumberByPatient (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT UnitSerial FROM Download WHERE PatientID = @PatientID ORDER BY LastSessionTime DESC, InteractionID DESC LIMIT 1) AS "@SerialNumber";
