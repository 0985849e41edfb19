/*
 * Stores an access key and reads it back by the returned ID, then writes an audit log record and
 * reads it back by the record's BusinessObjectAuditLogID, printing both results. Username is set
 * on each data-access object before any of its calls.
 */
using System;
using Encore.DAL.SQLServer;
using Encore.DataContainers;

namespace Example
{
    /// <summary>
    /// What a caller of the data-access library does: configure the connection strings (App.config),
    /// create a data-access class, set the acting user, and call it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            SecurityKeyDataAccess keys = new SecurityKeyDataAccess { Username = "example" };
            // The key value takes a fresh GUID in "N" form, which is 32 hex digits without
            // hyphens, and the key expires one day after creation.
            long keyId = keys.StoreAccessKey("example", "key-" + Guid.NewGuid().ToString("N"), DateTime.Now, DateTime.Now.AddDays(1));
            string userName, keyValue;
            DateTime created, expires;
            keys.TryGetKeyValue(keyId, out userName, out keyValue, out created, out expires);
            Console.WriteLine("Access key {0}: {1} for {2}, expires {3:yyyy-MM-dd HH:mm}", keyId, keyValue, userName, expires);

            AuditLogDataAccess auditLog = new AuditLogDataAccess { Username = "example" };
            AuditLogRecord record = new AuditLogRecord { FunctionId = (UserAction)1, CompanyId = 1, Note = "example run" };
            auditLog.AddAuditLogRecord(record);
            // The lookup uses the ID held on the record once AddAuditLogRecord has returned.
            AuditLogRecord read = auditLog.GetAuditLogRecord(record.BusinessObjectAuditLogID);
            Console.WriteLine("Audit record {0}: {1} by {2} at {3:yyyy-MM-dd HH:mm}", record.BusinessObjectAuditLogID, read.Note, read.UserName, read.CreationDate);
        }
    }
}
