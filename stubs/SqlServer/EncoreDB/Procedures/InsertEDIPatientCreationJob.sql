-- Stand-in for the stored procedure InsertEDIPatientCreationJob (SQLite SQL; conventions in ../../README.md).
INSERT INTO EDIPatientCreationJob (EDIJobSetID, CompanyID, PatientData, UserName, CompressionTypeID, CreateDate)
VALUES (@EDIJobSetID, @CompanyID, @PatientData, @UserName, @CompressionType, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
