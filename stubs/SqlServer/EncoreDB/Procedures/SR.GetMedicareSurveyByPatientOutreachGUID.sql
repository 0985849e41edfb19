-- Stand-in for the stored procedure SR.GetMedicareSurveyByPatientOutreachGUID (SQLite SQL; conventions in ../../README.md).
SELECT UnopenedSupplies, AllSuppliesDysfunctional, MaskHeadgearDysfunctional, CushionsPillowsDysfunctional, TubingDysfunctional,
    FilterDysfunctional, OtherSupplies, PatientOutreachGUID
FROM SRMedicareSurvey WHERE PatientOutreachGUID = @PatientOutreachGUID;
