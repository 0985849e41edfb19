-- Stand-in for the stored procedure GetLatestAppSessionByDSN (SQLite SQL; conventions in ../../README.md).
-- The highest app session the patient's downloads from the device have reached (the patient by id or by GUID).
SELECT (SELECT MAX(d.MaxAppSessionID) FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID AND i.Deleted = 0
        WHERE d.UnitSerial = @DeviceSerialNumber
          AND i.PatientID = COALESCE(@PatientID, (SELECT PersonID FROM Person WHERE PersonGUID = lower(@PatientGUID)))) AS "@LatestAppSessionID";
