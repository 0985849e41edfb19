-- Stand-in for the stored procedure InsertEDIEntityJob (SQLite SQL; conventions in ../../README.md).
INSERT INTO EDIEntityJob (EDIJobSetID, CompanyID, EDIEntityTypeID, EntityIdentifier, FirstName, MiddleName, LastName, PatientUUID, CreatedBy, LastUpdate)
VALUES (@EDIJobSetID, @CompanyID, @EDIEntityTypeID, @EntityIdentifier, @FirstName, @MiddleName, @LastName, @PatientUUID, @UserName, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
SELECT last_insert_rowid() AS "@EDIEntityJobID";
