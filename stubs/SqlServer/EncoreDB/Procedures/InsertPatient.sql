-- Stand-in for the stored procedure InsertPatient (SQLite SQL; conventions in ../../README.md).
SELECT COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username)) AS "@CoID", COALESCE(@PatientGUID, NEWID()) AS "@PersonGuid";
INSERT INTO ContactInformation (CompanyID, Address1, Address2, City, State, PostalCode, Country, HomePhone, WorkPhone, AlternatePhone, Fax, Email)
VALUES (@CoID, @Address1, @Address2, @City, @State, @PostalCode, @Country, @HomePhone, @WorkPhone, @AlternatePhone, @Fax, @Email);
SELECT last_insert_rowid() AS "@ContactInformationID";
INSERT INTO Person (PersonGUID, CompanyID, OfficeID, ContactInformationID, GenderID, MaritalStatusID, FirstName, MiddleName, LastName, Suffix, Title,
    BirthDate, DateCreated, DateUpdated)
VALUES (@PersonGuid, @CoID, @OfficeID, @ContactInformationID, COALESCE(@Gender, 0), COALESCE(@MaritalStatus, 0), @FirstName, @MiddleName, @LastName,
    @Suffix, @Title, @BirthDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
SELECT last_insert_rowid() AS "@PatientID";
INSERT INTO Patient (PatientID, CompanyID, ClinicianID, SleepDrID, PcpID, SleepLabID, PatientUUID, Photo, DateCreated, Active, SetupDate,
    PrimaryInsuranceProviderID, InsuranceNum, GroupNum, PolicyHolderName, PolicyRelationship, SecondaryInsuranceProviderID, InsuranceNum2, GroupNum2,
    PolicyHolderName2, PolicyRelationship2, BestTimeToContact, GovernmentID, PatientPreferredContactMethodID, StartOfDayHour, LowSaturationThreshold,
    Comments, FirstNamePronunciation, LastNamePronunciation, LastUpdateTime)
VALUES (@PatientID, @CoID, NULLIF(@ClinicianID, 0), NULLIF(@SleepDoctorID, 0), NULLIF(@PcpID, 0), NULLIF(@SleepLabID, 0),
    COALESCE(NULLIF(@PatientUUID, ''), 'P-' || @PatientID), @Photo, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), COALESCE(@Active, 1), COALESCE(@SetupDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')),
    NULLIF(@InsuranceProviderID1, 0), @InsuranceNum, @GroupNumber, @PolicyHolderName, @RelationshipToPolicyHolder, NULLIF(@InsuranceProviderID2, 0),
    @InsuranceNum2, @GroupNumber2, @PolicyHolderName2, @RelationshipToPolicyHolder2, @BestTimeToContact, @GovernmentID,
    COALESCE(@PatientPreferredContactMethodID, 0), COALESCE(@StartOfDayHour, 0), @LowSaturationThreshold, @Comments, @FirstNamePronunciation,
    @LastNamePronunciation, COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')));
INSERT OR IGNORE INTO PatientCustomFields (PatientID, CompanyID) SELECT PatientID, CompanyID FROM Patient WHERE PatientID = @PatientID;
CREATE TEMP TABLE "#Values" AS SELECT d.ValueColumn AS ValueColumn, v.Value AS Value FROM "@Values" v
    JOIN FieldDefinition d ON d.CompanyID = (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID) AND UPPER(d.[Key]) = UPPER(v.[Key])
    AND d.FieldNamespaceID = 1;
UPDATE PatientCustomFields SET
    Field1 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 1) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 1) ELSE Field1 END,
    Field2 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 2) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 2) ELSE Field2 END,
    Field3 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 3) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 3) ELSE Field3 END,
    Field4 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 4) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 4) ELSE Field4 END,
    Field5 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 5) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 5) ELSE Field5 END
WHERE PatientID = @PatientID;
DROP TABLE "#Values";
SELECT @PatientID AS "@PatientID", (SELECT PatientUUID FROM Patient WHERE PatientID = @PatientID) AS "@NewPatientUUID";
