-- Stand-in for the stored procedure SR.GetPatientOutreachDetailByCompanyIDUsingDates (SQLite SQL; conventions in ../../README.md).
-- Outreaches created within [@StartDate, @EndDate]; a bound not sent is open.
SELECT po.PatientOutreachGUID, p.PatientID, p.PersonGUID, p.PatientUUID, p.PatientFirstName, p.PatientMiddleName, p.PatientLastName,
    p.BirthDate, p.HomePhone, p.OfficeName, p.PrimaryInsuranceProviderName, p.PrimaryInsurancePlanName, po.EligibilityDate, po.IsActive,
    po.OutreachOutcomeID, po.OutComeGeneratorID, po.OutcomeDate, po.OutreachContactStatusID, po.VoicePhone,
    EXISTS (SELECT 1 FROM SROrder so WHERE so.PatientOutreachGUID = po.PatientOutreachGUID) AS "ResultedInOrder::bit",
    po.ClinicalNotification, po.KitRequest, po.PatientInfoChanged, po.StoppedUsingDevice, po.NumAttempts, po.PhysicianAppointment
FROM SRPatientOutreach po
JOIN vSRPatient p ON p.PatientID = po.PatientID
JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND u.Deleted = 0
    AND (u.PatientAccessFilter = 0
        OR (u.PatientAccessFilter = 1 AND p.OfficeID = (SELECT up.OfficeID FROM Person up WHERE up.PersonID = u.UserID))
        OR (u.PatientAccessFilter = 2 AND EXISTS (SELECT 1 FROM UserPatients x WHERE x.UserID = u.UserID AND x.PatientID = p.PatientID)))
WHERE po.CompanyID = @CompanyID AND CASE @SearchType WHEN 'SearchAll' THEN 1 WHEN 'Archived' THEN p.Active = 0 ELSE p.Active = 1 END AND (IFNULL(@ActiveOnly, 0) = 0 OR po.IsActive = 1)
    AND (@StartDate IS NULL OR po.DateCreated >= @StartDate) AND (@EndDate IS NULL OR po.DateCreated <= @EndDate)
ORDER BY po.DateCreated DESC, po.PatientOutreachID DESC;
