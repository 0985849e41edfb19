-- Stand-in for the stored procedure InsertDeviceStatus (SQLite SQL; conventions in ../../README.md).
-- One row per device serial; a value not supplied (NULL) keeps the one stored before.
INSERT OR IGNORE INTO DeviceStatus (SerialNumber) VALUES (@SerialNumber);
UPDATE DeviceStatus SET UnitModel = COALESCE(@UnitModel, UnitModel),
    DeviceFirmwareVersion = COALESCE(@DeviceFirmwareVersion, DeviceFirmwareVersion),
    TotalAutoTrialDays = COALESCE(@TotalAutoTrialDays, TotalAutoTrialDays),
    AutoTrialRxDaysIssued = COALESCE(@AutoTrialRxDaysIssued, AutoTrialRxDaysIssued),
    AutoTrialRxDaysUsed = COALESCE(@AutoTrialRxDaysUsed, AutoTrialRxDaysUsed),
    MinimumTherapyHoursAchieved = COALESCE(@MinimumTherapyHoursAchieved, MinimumTherapyHoursAchieved),
    ContinuousTherapyHoursAchieved = COALESCE(@ContinuousTherapyHoursAchieved, ContinuousTherapyHoursAchieved),
    IsInAutoTrialMode = COALESCE(@IsInAutoTrialMode, IsInAutoTrialMode),
    IsInCPAPCheckMode = COALESCE(@IsInCPAPCheckMode, IsInCPAPCheckMode),
    AutoBiLevelTrialCapable = COALESCE(@AutoBiLevelTrialCapable, AutoBiLevelTrialCapable),
    BiLevelTrialCapable = COALESCE(@BiLevelTrialCapable, BiLevelTrialCapable),
    AutoTrialCapable = COALESCE(@AutoTrialCapable, AutoTrialCapable),
    CPAPCheckCapable = COALESCE(@CPAPCheckCapable, CPAPCheckCapable),
    GPAPCapable = COALESCE(@GPAPCapable, GPAPCapable),
    AutoModeCapable = COALESCE(@AutoModeCapable, AutoModeCapable),
    SuperComplianceCapable = COALESCE(@SuperComplianceCapable, SuperComplianceCapable),
    CompanyID = COALESCE(@CompanyID, CompanyID), LastUpdatedBy = @Username, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE SerialNumber = @SerialNumber;
