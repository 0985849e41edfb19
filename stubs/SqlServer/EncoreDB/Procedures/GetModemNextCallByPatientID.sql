-- Stand-in for the stored procedure GetModemNextCallByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT NextCall FROM Modem WHERE PatientID = @PatientID ORDER BY NextCall DESC LIMIT 1) AS "@NextCall";
