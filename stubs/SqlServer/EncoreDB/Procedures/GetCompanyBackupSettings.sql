-- Stand-in for the stored procedure GetCompanyBackupSettings (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID AS CompanyId, BackupReoccurance, BackupTime, BackupWeekday, EnableScheduleBackup
FROM CompanyBackupSettings WHERE CompanyID = @CompanyID;
