-- Stand-in for the stored procedure ReplacePrescriptionTranslation (SQLite SQL; conventions in ../../README.md).
DELETE FROM PrescriptionTranslation;
INSERT INTO PrescriptionTranslation (PrescriptionTranslation, CreatedBy, CreateDate) VALUES (@PrescriptionTranslation, @UserName, datetime('now', 'localtime'));
