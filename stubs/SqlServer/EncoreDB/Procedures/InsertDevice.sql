-- Stand-in for the stored procedure InsertDevice (SQLite SQL; conventions in ../../README.md).
INSERT INTO Device (CompanyID, Description, SortOrder, DeviceCode, DeviceDefinition, DeviceCategory, DualPrescriptionSupported, CreatedBy)
VALUES (@CompanyID, @Description, @SortOrder, @DeviceCode, @DeviceDefinition, @DeviceCategory, @DualPrescriptionSupported, @UserName);
INSERT INTO DeviceTranslations (DeviceID, Culture, DeviceDescription) SELECT last_insert_rowid(), 1033, @Description;
SELECT DeviceID AS "@DeviceID" FROM DeviceTranslations WHERE rowid = last_insert_rowid();
