-- Stand-in for the stored procedure GetLastAssignedPatientByDevice (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PatientID FROM vDevicePrescription WHERE SerialNumber = @DeviceSerialNumber ORDER BY InteractionTime DESC, PrescriptionId DESC LIMIT 1) AS "@PatientID";
