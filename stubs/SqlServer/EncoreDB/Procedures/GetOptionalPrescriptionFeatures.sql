-- Stand-in for the stored procedure GetOptionalPrescriptionFeatures (SQLite SQL; conventions in ../../README.md).
SELECT SupportedFeature FROM OptionalPrescriptionFeature ORDER BY SupportedFeature;
