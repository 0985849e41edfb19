/*
 * Tests the SQL Server data access for audit log records and stored access keys against a live
 * database, writing through one data access object and reading back through the same type. The
 * audit tests check that the stored user comes from the data access object and not from the
 * record. The key tests check full round trips, lookups that find nothing, and how a database
 * error is raised.
 */
using System;
using System.Data.SqlClient;
using Encore.DataContainers;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class AuditAndKeyTests : DatabaseTest
    {
        [Fact]
        public void AuditRecordIsStoredUnderTheActingUserAndReadBack()
        {
            AuditLogDataAccess auditLog = new AuditLogDataAccess { Username = "clinician1" };
            // UserName is set to a different value from the data access Username, so the read-back
            // shows which of the two gets stored.
            AuditLogRecord record = new AuditLogRecord { UserName = "ignored", FunctionId = (UserAction)12, CompanyId = 3, OfficeId = 4, TargetUserId = 5, PatientId = 6, Note = "viewed" };

            auditLog.AddAuditLogRecord(record);
            // AddAuditLogRecord fills BusinessObjectAuditLogID on the record passed in, and that
            // is how this test learns the new row's key.
            AuditLogRecord read = auditLog.GetAuditLogRecord(record.BusinessObjectAuditLogID);

            Assert.True(record.BusinessObjectAuditLogID > 0);
            Assert.Equal("clinician1", read.UserName);
            Assert.Equal((UserAction)12, read.FunctionId);
            Assert.Equal(new[] { 3, 4, 5, 6 }, new[] { read.CompanyId, read.OfficeId, read.TargetUserId, read.PatientId });
            Assert.Equal("viewed", read.Note);
            // The store sets the creation time, so the test checks only a recent lower bound.
            Assert.True(read.CreationDate > DateTime.Now.AddMinutes(-5));
        }

        [Fact]
        public void MissingAuditRecordComesBackEmpty()
        {
            // An unknown id gives back an empty record with default fields rather than null.
            AuditLogRecord read = new AuditLogDataAccess().GetAuditLogRecord(99);

            Assert.Equal(0, read.BusinessObjectAuditLogID);
            Assert.Null(read.UserName);
        }

        [Fact]
        public void AccessKeyIsStoredAndReadBackWhole()
        {
            SecurityKeyDataAccess keys = new SecurityKeyDataAccess();
            // A 6000-character key checks that the stored value is not cut short.
            string longKey = new string('k', 6000);
            DateTime created = new DateTime(2026, 1, 2, 3, 4, 5);

            long id = keys.StoreAccessKey("nurse", longKey, created, created.AddDays(30));
            string userName, keyValue;
            DateTime createdDate, expirationDate;
            bool found = keys.TryGetKeyValue(id, out userName, out keyValue, out createdDate, out expirationDate);

            Assert.True(found);
            Assert.Equal("nurse", userName);
            Assert.Equal(longKey, keyValue);
            Assert.Equal(created, createdDate);
            Assert.Equal(created.AddDays(30), expirationDate);
        }

        [Fact]
        public void UnknownAccessKeyIsNotFound()
        {
            string userName, keyValue;
            DateTime createdDate, expirationDate;

            Assert.False(new SecurityKeyDataAccess().TryGetKeyValue(42, out userName, out keyValue, out createdDate, out expirationDate));
            // When nothing is found, the out key value is an empty string, not null.
            Assert.Equal("", keyValue);
        }

        [Fact]
        public void DatabaseFailureIsWrappedWithItsCause()
        {
            SecurityKeyDataAccess keys = new SecurityKeyDataAccess();

            // A null user name makes the insert fail inside the database, and the SqlException is
            // expected as the inner exception of the DataAccessException.
            DataAccessException error = Assert.Throws<DataAccessException>(() => keys.StoreAccessKey(null, "key", DateTime.Now, DateTime.Now));

            Assert.Equal(515, Assert.IsType<SqlException>(error.InnerException).Number);
        }
    }
}
