-- Stand-in for the stored procedure TransferPatient (SQLite SQL; conventions in ../../README.md).
DELETE FROM UserPatients WHERE UserID = @FromUserID AND PatientID = @PatientID;
INSERT OR IGNORE INTO UserPatients (UserID, PatientID) VALUES (@ToUserID, @PatientID);
