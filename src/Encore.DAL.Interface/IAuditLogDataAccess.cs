/*
 * Writes one audit log record and reads a single record back by its integer id.
 */
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    public interface IAuditLogDataAccess
    {
        void AddAuditLogRecord(AuditLogRecord auditLogRecord);

        AuditLogRecord GetAuditLogRecord(int basicAuditUsageLogID);
    }
}
