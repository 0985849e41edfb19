-- Stand-in for the stored procedure GetDevicePrescriptionByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT * FROM vDevicePrescription WHERE InteractionID = @InteractionID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
