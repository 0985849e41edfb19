-- Stand-in for the stored procedure GetPatientByDeviceSerialNumber (SQLite SQL; conventions in ../../README.md).
SELECT DISTINCT v.PatientID, v.PersonGUID AS PatientGuid, v.FirstName, v.LastName, v.PatientUUID, v.Active AS isActive
FROM vPatientRow v JOIN Interaction di ON di.PatientID = v.PatientID JOIN Download d ON d.InteractionID = di.InteractionID
WHERE d.UnitSerial = @DeviceSerialNumber AND v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY v.PatientID;
