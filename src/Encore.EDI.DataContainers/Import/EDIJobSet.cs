using System;

namespace Encore.EDI.DataContainers.Import
{
    /// <summary>
    /// One EDI import run of a company: its source, state and number of entity jobs.
    /// </summary>
    public class EDIJobSet
    {
        public int Id { get; set; }

        public string Username { get; set; }

        public EDIJobSetStatus Status { get; set; }

        public int CompanyID { get; set; }

        public string DataSourceName { get; set; }

        public string EDIVersion { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime LastUpdatedDate { get; set; }

        public string MachineId { get; set; }

        public bool UserNotified { get; set; }

        public int EDIEntityJobCount { get; set; }

        public EDIDataSourceType DataSourceType { get; set; }
    }
}
