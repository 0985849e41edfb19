-- Stand-in for the stored procedure ActivatePatient (SQLite SQL; conventions in ../../README.md).
UPDATE Patient SET Active = @Active, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE PatientID = @PatientID;
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
SELECT NEWID(), p.CompanyID, p.PatientID, CASE WHEN @Active THEN 15 ELSE 16 END, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), (SELECT UserID FROM Users WHERE UserName = @Username)
FROM Patient p WHERE p.PatientID = @PatientID;
