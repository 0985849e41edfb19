-- Stand-in for the stored procedure GetAllDeviceStatusData (SQLite SQL; conventions in ../../README.md).
-- The device's status with the patient's bi-level trial expiration.
SELECT s.SerialNumber, s.UnitModel, s.DeviceFirmwareVersion, s.TotalAutoTrialDays, s.AutoTrialRxDaysIssued, s.AutoTrialRxDaysUsed, s.MinimumTherapyHoursAchieved, s.ContinuousTherapyHoursAchieved, s.IsInAutoTrialMode, s.IsInCPAPCheckMode, s.AutoBiLevelTrialCapable, s.BiLevelTrialCapable, s.AutoTrialCapable, s.CPAPCheckCapable, s.GPAPCapable, s.AutoModeCapable, s.SuperComplianceCapable, t.ExpirationDate FROM DeviceStatus s
LEFT JOIN PatientBiLevelTrial t ON t.PatientID = @PatientID WHERE s.SerialNumber = @SerialNumber;
