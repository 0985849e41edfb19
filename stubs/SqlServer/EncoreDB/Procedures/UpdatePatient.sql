-- Stand-in for the stored procedure UpdatePatient (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM Patient WHERE PatientID = @PatientID) THEN 'Patient not found' END AS "@ERROR";
INSERT INTO ContactInformation (CompanyID) SELECT CompanyID FROM Person WHERE PersonID = @PatientID AND ContactInformationID IS NULL;
UPDATE Person SET ContactInformationID = last_insert_rowid() WHERE PersonID = @PatientID AND ContactInformationID IS NULL;
UPDATE ContactInformation SET Address1 = @Address1, Address2 = @Address2, City = @City, State = @State, PostalCode = @PostalCode, Country = @Country,
    HomePhone = @HomePhone, WorkPhone = @WorkPhone, AlternatePhone = @AlternatePhone, Fax = @Fax, Email = @Email
WHERE ContactInformationID = (SELECT ContactInformationID FROM Person WHERE PersonID = @PatientID);
UPDATE Person SET OfficeID = @OfficeID, GenderID = COALESCE(@Gender, 0), MaritalStatusID = COALESCE(@MaritalStatus, 0), FirstName = @FirstName,
    MiddleName = @MiddleName, LastName = @LastName, Suffix = @Suffix, Title = @Title, BirthDate = @BirthDate, DateUpdated = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE PersonID = @PatientID;
UPDATE Patient SET ClinicianID = NULLIF(@ClinicianID, 0), SleepDrID = @SleepDoctorID, PcpID = @PcpID, SleepLabID = @SleepLabID,
    PatientUUID = COALESCE(NULLIF(@PatientUUID, ''), PatientUUID), Photo = COALESCE(@Photo, Photo), SetupDate = COALESCE(@SetupDate, SetupDate),
    PrimaryInsuranceProviderID = @InsuranceProviderID1, InsuranceNum = @InsuranceNum, GroupNum = @GroupNumber, PolicyHolderName = @PolicyHolderName,
    PolicyRelationship = @RelationshipToPolicyHolder, SecondaryInsuranceProviderID = NULLIF(@InsuranceProviderID2, 0), InsuranceNum2 = @InsuranceNum2,
    GroupNum2 = @GroupNumber2, PolicyHolderName2 = @PolicyHolderName2, PolicyRelationship2 = @RelationshipToPolicyHolder2,
    BestTimeToContact = @BestTimeToContact, GovernmentID = @GovernmentID, PatientPreferredContactMethodID = COALESCE(@PatientPreferredContactMethodID, 0),
    StartOfDayHour = COALESCE(@StartOfDayHour, StartOfDayHour), LowSaturationThreshold = @LowSaturationThreshold, Comments = @Comments,
    NoAutomatedCalls = COALESCE(@NoAutomatedCalls, NoAutomatedCalls), FirstNamePronunciation = @FirstNamePronunciation,
    LastNamePronunciation = @LastNamePronunciation, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE PatientID = @PatientID;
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
