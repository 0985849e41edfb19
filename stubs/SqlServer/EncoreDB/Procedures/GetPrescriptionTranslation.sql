-- Stand-in for the stored procedure GetPrescriptionTranslation (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PrescriptionTranslation FROM PrescriptionTranslation ORDER BY CreateDate DESC LIMIT 1) AS "@PrescriptionTranslation";
