-- Stand-in for the stored procedure GetDuplicateDeviceSerial (SQLite SQL; conventions in ../../README.md).
-- The patient of the company whose latest current prescription carries the serial number.
SELECT i.PatientID FROM Prescriptions p JOIN Interaction i ON i.InteractionID = p.InteractionID
WHERE p.SerialNumber = @SerialNumber AND i.CompanyID = @PatientCompanyID AND i.Deleted = 0 AND p.Deleted = 0
ORDER BY i.InteractionTime DESC LIMIT 1;
