using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One audit log entry: who did what (FunctionId) to which company, office, user or patient.
    /// </summary>
    public class AuditLogRecord
    {
        public int BusinessObjectAuditLogID { get; set; }

        public string UserName { get; set; }

        public UserAction FunctionId { get; set; }

        public int CompanyId { get; set; }

        public int OfficeId { get; set; }

        public int TargetUserId { get; set; }

        public int PatientId { get; set; }

        public string Note { get; set; }

        public DateTime CreationDate { get; set; }
    }
}
