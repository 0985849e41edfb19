-- Stand-in for the stored procedure InsertModemQueueEvent (SQLite SQL; conventions in ../../README.md).
INSERT INTO ModemQueue (ModemQueueTypeID, ReferenceID, PatientID, DeviceSerialNumber, CreatedBy, DateCreated)
VALUES (@ModemQueueTypeID, @ReferenceID, @PatientID, @DeviceSerialNumber, @Username, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
