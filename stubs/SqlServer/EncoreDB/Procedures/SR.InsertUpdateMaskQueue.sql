-- Stand-in for the stored procedure SR.InsertUpdateMaskQueue (SQLite SQL; conventions in ../../README.md).
-- @QueueID 0 queues a new mask prescription; any other value updates that queue item, which must exist.
SELECT CASE WHEN IFNULL(@QueueID, 0) <> 0 AND NOT EXISTS (SELECT 1 FROM SRMaskQueue WHERE QueueID = @QueueID) THEN 'Mask queue item not found' END AS "@ERROR";
UPDATE SRMaskQueue SET OrderID = @OrderID, Username = @UserName, PatientGUID = @PatientGUID, PrescriptionDate = @PrescriptionDate,
    EquipmentID = @EquipmentID, EquipmentDesc = @EquipmentDesc, EquipmentGUID = @EquipmentGUID
WHERE QueueID = @QueueID;
INSERT INTO SRMaskQueue (OrderID, Username, PatientGUID, PrescriptionDate, EquipmentID, EquipmentDesc, EquipmentGUID)
SELECT @OrderID, @UserName, @PatientGUID, @PrescriptionDate, @EquipmentID, @EquipmentDesc, @EquipmentGUID WHERE IFNULL(@QueueID, 0) = 0;
