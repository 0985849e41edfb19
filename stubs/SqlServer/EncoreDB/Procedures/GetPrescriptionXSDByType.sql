-- Stand-in for the stored procedure GetPrescriptionXSDByType (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PrescriptionXSD FROM PrescriptionXSD WHERE PrescriptionXSDType = @PrescriptionXSDType) AS "@PrescriptionXSD";
