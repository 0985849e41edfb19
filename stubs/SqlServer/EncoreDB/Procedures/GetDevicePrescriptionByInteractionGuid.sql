-- Stand-in for the stored procedure GetDevicePrescriptionByInteractionGuid (SQLite SQL; conventions in ../../README.md).
SELECT * FROM vDevicePrescription WHERE InteractionGUID = lower(@InteractionGuid) AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
