-- Stand-in for the stored procedure UpdatePrescriptionModemSettings (SQLite SQL; conventions in ../../README.md).
UPDATE Prescriptions SET CheckSum = @CheckSum, EncoreID = @EncoreId, ModemEnabled = @ModemEnabled WHERE InteractionID = @InteractionID;
UPDATE Interaction SET LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE InteractionID = @InteractionID;
