using System;

namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// A company's scheduled backup: how often, on which weekday and at what time.
    /// </summary>
    public class BackupSettingsData
    {
        public BackupSettingsData()
        {
            IsNew = true;
        }

        public int CompanyId { get; set; }

        public bool EnableScheduleBackup { get; set; }

        public BackupReoccurance BackupReoccurance { get; set; }

        public BackupWeekday BackupWeekday { get; set; }

        public DateTime BackupTime { get; set; }

        public bool IsNew { get; private set; }

        /// <summary>
        /// Marks the settings as loaded from the database (not new).
        /// </summary>
        public void MarkOld()
        {
            IsNew = false;
        }
    }
}
