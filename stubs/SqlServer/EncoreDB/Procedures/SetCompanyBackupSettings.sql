-- Stand-in for the stored procedure SetCompanyBackupSettings (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO CompanyBackupSettings (CompanyID, BackupReoccurance, BackupTime, BackupWeekday, EnableScheduleBackup)
VALUES (@CompanyId, @BackupReoccurance, @BackupTime, @BackupWeekday, @EnableScheduleBackup);
