-- Stand-in for the stored procedure GetPatientDemographicsByCompany (SQLite SQL; conventions in ../../README.md).
WITH rx AS (
    SELECT r.PatientID, r.StartDate, r.EndDate, r.UnitModeID, r.DeviceModel, e.EquipmentTypeID, e.Description AS Equipment,
        ROW_NUMBER() OVER (PARTITION BY r.PatientID, COALESCE(e.EquipmentTypeID, 0) ORDER BY r.StartDate DESC, r.PrescriptionID DESC) AS Latest
    FROM Prescription r LEFT JOIN Equipment e ON e.EquipmentID = r.EquipmentID),
therapy AS (
    SELECT i.PatientID, i.InteractionTypeID, i.InteractionTime,
        ROW_NUMBER() OVER (PARTITION BY i.PatientID ORDER BY i.InteractionTime DESC, i.InteractionID DESC) AS Latest
    FROM Interaction i WHERE i.InteractionTypeID IN (1, 12) AND i.Deleted = 0)
SELECT pe.LastName, pe.FirstName, pe.MiddleName, pa.PatientUUID, pe.BirthDate AS Birthdate, pa.DateCreated, ci.Address1, ci.Address2, ci.City, ci.State,
    ci.PostalCode, ci.Country, ci.HomePhone, ci.WorkPhone, ci.AlternatePhone, ci.Fax, ci.Email, pa.BestTimeToContact, pa.GovernmentID,
    ip1.Name AS PrimaryInsuranceName, ip1.PlanName AS PrimaryPlanName, ip2.Name AS SecondaryInsuranceName, ip2.PlanName AS SecondaryPlanName,
    o.OfficeName AS DMEOfficeName, cl.FirstName AS ClinicianFirstName, cl.LastName AS ClinicianLastName, cl.Title AS ClinicianTitle,
    pcp.FirstName AS PcpFirstName, pcp.LastName AS PcpLastName, pcp.Title AS PcpTitle,
    sd.FirstName AS SleepDoctorFirstName, sd.LastName AS SleepDoctorLastName, sd.Title AS SleepDoctorTitle, sl.OfficeName AS SleepLabName,
    dev.UnitModeID, dev.DeviceModel AS DeviceType, dev.StartDate AS "TherapyDateStart::datetime", dev.EndDate AS "TherapyDateEnd::datetime",
    mask.Equipment AS Mask, mask.StartDate AS "MaskPrescriptionDate::datetime", hum.Equipment AS Humidifier, hum.StartDate AS "HumidifierPrescriptionDate::datetime",
    pa.Active, t.InteractionTypeID AS LastTherapyTypeID, t.InteractionTime AS "LastTherapyDate::datetime"
FROM Patient pa JOIN Person pe ON pe.PersonID = pa.PatientID
LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
LEFT JOIN InsuranceProvider ip1 ON ip1.InsuranceProviderID = pa.PrimaryInsuranceProviderID
LEFT JOIN InsuranceProvider ip2 ON ip2.InsuranceProviderID = pa.SecondaryInsuranceProviderID
LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
LEFT JOIN Person cl ON cl.PersonID = pa.ClinicianID
LEFT JOIN Person pcp ON pcp.PersonID = pa.PcpID
LEFT JOIN Person sd ON sd.PersonID = pa.SleepDrID
LEFT JOIN Office sl ON sl.OfficeID = pa.SleepLabID
LEFT JOIN rx dev ON dev.PatientID = pa.PatientID AND dev.EquipmentTypeID IS NULL AND dev.Latest = 1
LEFT JOIN rx mask ON mask.PatientID = pa.PatientID AND mask.EquipmentTypeID = 1 AND mask.Latest = 1
LEFT JOIN rx hum ON hum.PatientID = pa.PatientID AND hum.EquipmentTypeID = 2 AND hum.Latest = 1
LEFT JOIN therapy t ON t.PatientID = pa.PatientID AND t.Latest = 1
WHERE pa.CompanyID = @CompanyID
    AND (@PatientSearchType <> 'CrossAssociatedPatients'
         OR pa.PatientID IN (SELECT up.PatientID FROM UserPatients up JOIN Users u ON u.UserID = up.UserID WHERE u.UserName = @Username))
ORDER BY pe.LastName, pe.FirstName;
