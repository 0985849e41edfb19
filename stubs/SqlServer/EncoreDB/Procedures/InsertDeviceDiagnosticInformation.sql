-- Stand-in for the stored procedure InsertDeviceDiagnosticInformation (SQLite SQL; conventions in ../../README.md).
INSERT INTO DeviceDiagnosticInformation (PatientID, Timestamp, DeviceSerial, EventCode, EventCategoryID, DeviceModel, AdditionalArgs, InteractionID,
    DeviceFirmwareVersion, EncoreID)
SELECT PatientID, Timestamp, DeviceSerial, EventCode, EventCategoryID, DeviceModel, AdditionalArgs, InteractionID, DeviceFirmwareVersion, EncoreID
FROM "@DeviceDiagnosticInformation";
