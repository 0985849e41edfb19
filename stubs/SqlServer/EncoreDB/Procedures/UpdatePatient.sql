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
