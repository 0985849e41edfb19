-- Stand-in for the stored procedure GetLatestDevicePerformanceCheckSequenceNumberByPatientID (SQLite SQL; conventions in ../../README.md).
-- The highest sequence number of the patient's latest performance check.
SELECT MAX(c.SequenceNumber) AS "SequenceNumber::tinyint" FROM DevicePerformanceCheck c
WHERE c.InteractionID = (SELECT MAX(i.InteractionID) FROM Interaction i JOIN DevicePerformanceCheck p ON p.InteractionID = i.InteractionID
                         WHERE i.PatientID = @PatientID AND i.Deleted = 0)
HAVING COUNT(*) > 0;
