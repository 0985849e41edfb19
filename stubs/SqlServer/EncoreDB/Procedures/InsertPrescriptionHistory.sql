-- Stand-in for the stored procedure InsertPrescriptionHistory (SQLite SQL; conventions in ../../README.md).
INSERT INTO PrescriptionHistory (PrescriptionID, PrescriptionTypeID, ActionDate, CreatedBy)
VALUES (@PrescriptionID, @PrescriptionTypeID, COALESCE(@ActionDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @Username);
