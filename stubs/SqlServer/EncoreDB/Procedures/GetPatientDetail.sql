-- Stand-in for the stored procedure GetPatientDetail (SQLite SQL; conventions in ../../README.md).
SELECT v.PatientID, v.PersonGUID, v.PatientTitle, v.Suffix, v.FirstName, v.MiddleName, v.LastName, v.Registered, v.FirstNamePronunciation,
    v.LastNamePronunciation, v.Address1, v.Address2, v.City, v.State, v.PostalCode, v.Country, v.Email, v.Fax, v.HomePhone, v.WorkPhone,
    v.AlternatePhone, v.BestTimeToContact, v.PatientUUID, v.BirthDate, v.GenderID, v.MaritalStatusID, v.Comments, v.PcpID AS "PCPID::int",
    v.PcpRegistered, v.PCPFirstName, v.PCPLastName, v.PCPTitle, v.SleepDoctorRegistered, v.SDRFirstName, v.SDRLastName, v.SDRTitle,
    v.SleepDrID AS "SleepLabDrID::int", v.SleepLabID, v.SleepLabName, v.OfficeID, v.OfficeName, v.ClinRegistered, v.ClinFirstName, v.ClinLastName,
    v.ClinTitle, v.ClinicianID, v.InsuranceProviderName, v.InsurancePlanName, v.GroupNum, v.InsuranceNum, v.PolicyHolderName, v.PolicyRelationship,
    v.InsuranceProviderID1, v.InsuranceProviderName2, v.InsurancePlanName2, v.GroupNum2, v.InsuranceNum2, v.PolicyHolderName2, v.PolicyRelationship2,
    v.InsuranceProviderID2, v.DateCreated, v.Active, v.GovernmentID, v.PatientPreferredContactMethodID, v.StartOfDayHour, v.LowSaturationThreshold,
    v.HasPhoto AS "HasPhoto::bit", v.PCMLink, v.NoAutomatedCalls,
    COALESCE((SELECT AccessLevelID FROM PatientAccessLevel a JOIN Users u ON u.UserID = a.UserID WHERE u.UserName = @Username AND a.PatientID = v.PatientID),
        CASE WHEN v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) THEN 2 ELSE 0 END) AS "AccessLevelID::int"
FROM vPatientRow v WHERE v.PatientID = @PatientID;
