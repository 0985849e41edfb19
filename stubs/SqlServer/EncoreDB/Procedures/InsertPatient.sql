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
SELECT @PatientID AS "@PatientID", (SELECT PatientUUID FROM Patient WHERE PatientID = @PatientID) AS "@NewPatientUUID";
