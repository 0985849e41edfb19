-- Stand-in for the stored procedure SR.UpdateCompanyExtendedInfo (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM SRCompany WHERE CompanyID = @CompanyID) THEN 'Company is not enabled for supply replacement' END AS "@ERROR";
UPDATE SRCompany SET AskForAppointment = @AskForAppointment, AskForClinicalIssues = @AskForClinicalIssues, AskForKit = @AskForKit,
    CallerID = @CallerID, MaxClinicalNotificationAge = @MaxClinicalNotificationAge, MaxOrderAge = @MaxOrderAge,
    NotificationLimit = @NotificationLimit, OrderLimit = @OrderLimit, RemindPatientsWithoutInsurance = @RemindPatientsWithoutInsurance,
    ResupplyCycle = @ResupplyCycle, SREnabled = @SREnabled, OutreachesEnabled = @OutreachesEnabled, UseMaskPrescription = @UseMaskPrescription,
    AskPhysicianAppointment = @AskPhysicianAppointment
WHERE CompanyID = @CompanyID;
