-- Stand-in for the stored procedure GetPatientStartOfDayHour (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT StartOfDayHour FROM Patient WHERE PatientID = @PatientID) AS "@StartOfDayHour";
