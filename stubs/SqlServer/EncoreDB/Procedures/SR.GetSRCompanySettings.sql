-- Stand-in for the stored procedure SR.GetSRCompanySettings (SQLite SQL; conventions in ../../README.md).
SELECT s.CompanyID, s.SystemSREnabled, s.SREnabled, s.CallerID, s.ResupplyCycle, s.MaxOrderAge, s.MaxClinicalNotificationAge,
    s.RemindPatientsWithoutInsurance, s.AskForClinicalIssues, s.AskForKit, s.AskForAppointment, s.CampaignsPaused, s.OrderLimit,
    s.NotificationLimit, s.OutreachesEnabled, s.UseMaskPrescription, c.CountryID, s.AskPhysicianAppointment
FROM SRCompany s LEFT JOIN Company c ON c.CompanyID = s.CompanyID
WHERE s.CompanyID = @CompanyID;
