-- Stand-in for the stored procedure GetPatientDemographics (SQLite SQL; conventions in ../../README.md).
SELECT v.PatientID, v.FirstName, v.MiddleName, v.LastName, v.Address1, v.Address2, v.City, v.State, v.PostalCode, v.Country,
    (SELECT d.UnitSerial FROM Download d JOIN Interaction di ON di.InteractionID = d.InteractionID WHERE di.PatientID = v.PatientID ORDER BY d.LastSessionTime DESC LIMIT 1) AS DeviceSerialNumber,
    v.AlternatePhone, v.Email, v.HomePhone, v.WorkPhone, v.Fax, v.PatientUUID, v.BirthDate, v.GenderID, v.MaritalStatusID, v.StartOfDayHour, v.Comments,
    v.PCPFirstName AS PcpFirstName, v.PCPLastName AS PcpLastName, v.PCPTitle AS PcpTitle, v.PcpID AS "PCPID::int", pci.WorkPhone AS PcpPhone,
    pco.WorkPhone AS PcpOfficePhone, v.SDRFirstName AS SleepDoctorFirstName, v.SDRLastName AS SleepDoctorLastName, v.SDRTitle AS SleepDoctorTitle,
    sdci.Address1 AS SleepDoctorAddress1, sdci.Address2 AS SleepDoctorAddress2, sdci.City AS SleepDoctorCity, sdci.State AS SleepDoctorState,
    sdci.PostalCode AS SleepDoctorPostal, sdci.Email AS SleepDoctorEmail, sdci.Fax AS SleepDoctorFax, sdo.Fax AS SleepDoctorOfficeFax,
    sdci.WorkPhone AS SleepDoctorPhone, sdo.WorkPhone AS SleepDoctorOfficePhone, ph.GroupPractice AS SleepDoctorGroupPractice, v.Photo,
    v.SleepDrID AS "SleepLabDrID::int", v.SleepLabName, v.SleepLabID, v.ClinFirstName AS ClinicianFirstName, v.ClinLastName AS ClinicianLastName,
    v.ClinTitle AS ClinicianTitle, v.ClinicianID, v.GroupNum, v.PatientPreferredContactMethodID, v.DateCreated, v.Active, v.GovernmentID,
    v.LowSaturationThreshold, v.NoAutomatedCalls
FROM vPatientRow v
    LEFT JOIN Person pcp ON pcp.PersonID = v.PcpID LEFT JOIN ContactInformation pci ON pci.ContactInformationID = pcp.ContactInformationID
    LEFT JOIN Office po ON po.OfficeID = pcp.OfficeID LEFT JOIN ContactInformation pco ON pco.ContactInformationID = po.ContactInformationID
    LEFT JOIN Person sd ON sd.PersonID = v.SleepDrID LEFT JOIN ContactInformation sdci ON sdci.ContactInformationID = sd.ContactInformationID
    LEFT JOIN Office so ON so.OfficeID = sd.OfficeID LEFT JOIN ContactInformation sdo ON sdo.ContactInformationID = so.ContactInformationID
    LEFT JOIN Physician ph ON ph.PhysicianID = v.SleepDrID
WHERE v.PatientID = @PatientID;
