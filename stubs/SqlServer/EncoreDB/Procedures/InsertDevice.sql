-- Stand-in for the stored procedure InsertDevice (SQLite SQL; conventions in ../../README.md).
INSERT INTO Device (CompanyID, Description, SortOrder, DeviceCode, DeviceDefinition, DeviceCategory, DualPrescriptionSupported, CreatedBy)
VALUES (@CompanyID, @Description, @SortOrder, @DeviceCode, @DeviceDefinition, @DeviceCategory, @DualPrescriptionSupported, @UserName);
SELECT last_insert_rowid() AS "@DeviceID";
