/*
 * Writes and reads audit usage events through stored procedures on the DBWarehouse connection from
 * the base class. Adding a record sends its fields as input parameters and copies the generated
 * log ID back onto the caller's record object. Reading builds a new record from the first returned
 * row. Both paths wrap any failure in a DataAccessException that keeps the original as its inner
 * exception.
 */
using System;
using System.Data;
using Encore.DataContainers;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.DAL.Interface;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
	/// <summary>
	/// Data access for audit log records.
	/// </summary>
	public class AuditLogDataAccess : DALBase, IAuditLogDataAccess
	{
		public AuditLogDataAccess()
		{
		}

		/// <summary>
		/// Add an Audit Log Record
		/// </summary>
		public void AddAuditLogRecord(AuditLogRecord auditLogRecord)
		{
			try
			{
				using (ISqlCommandWrapper auditLogAddCommand = DBWarehouse.CreateCommand("InsertBasicAuditUsageEvent"))
				{
					// The user name comes from this object's Username member, not from the
					// record's UserName field.
					auditLogAddCommand.AddInParameter("@Username", SqlDbType.NVarChar, Username);
					auditLogAddCommand.AddInParameter("@FunctionID", SqlDbType.SmallInt, auditLogRecord.FunctionId);
					auditLogAddCommand.AddInParameter("@CompanyID", SqlDbType.Int, auditLogRecord.CompanyId);
					auditLogAddCommand.AddInParameter("@OfficeID", SqlDbType.Int, auditLogRecord.OfficeId);
					auditLogAddCommand.AddInParameter("@UserID", SqlDbType.Int, auditLogRecord.TargetUserId);
					auditLogAddCommand.AddInParameter("@PatientID", SqlDbType.Int, auditLogRecord.PatientId);
					auditLogAddCommand.AddInParameter("@Notes", SqlDbType.NVarChar,	auditLogRecord.Note);
					// The ID of the new row comes back through this output parameter, which holds
					// a value only after the command has run.
					auditLogAddCommand.AddOutParameter("@BasicAuditUsageLogID", SqlDbType.Int);

					DBWarehouse.ExecuteNonQuery(auditLogAddCommand);
					// Changes the caller's own record: an output of 57 sets its
					// BusinessObjectAuditLogID to 57.
					auditLogRecord.BusinessObjectAuditLogID = Convert.ToInt32(auditLogAddCommand.GetParameterValue("@BasicAuditUsageLogID"));
				}
			}
			catch (System.Exception e)
			{
				throw new DataAccessException("Could not add audit log record", e);
			}
		}

		public AuditLogRecord GetAuditLogRecord(int basicAuditUsageLogID)
		{
			AuditLogRecord auditLogRecord = new AuditLogRecord();

			try
			{
				using (ISqlCommandWrapper auditLogGetCommand = DBWarehouse.CreateCommand("GetBasicAuditUsageLogEvent"))
				{
					auditLogGetCommand.AddInParameter("@BasicAuditUsageLogID", SqlDbType.Int, basicAuditUsageLogID);
					using (DataTable auditLogs = DBWarehouse.GetDataTable(auditLogGetCommand))
					{
						// When no row matches, the default-constructed record is returned and no
						// exception is thrown, so callers must check its fields. If several rows
						// come back, only the first is read.
						if (auditLogs.Rows.Count > 0)
						{
							DataRow auditLogRow = auditLogs.Rows[0];

							// The ID is taken from the argument, not from a column of the row.
							auditLogRecord.BusinessObjectAuditLogID = basicAuditUsageLogID;
							auditLogRecord.CompanyId = Utility.GetSafeInt(auditLogRow["CompanyID"]);
							auditLogRecord.CreationDate = Utility.GetSafeDateTime(auditLogRow["DateCreated"]);
							// The stored integer is cast directly to UserAction.
							auditLogRecord.FunctionId = (UserAction)Utility.GetSafeInt(auditLogRow["FunctionID"]);
							auditLogRecord.Note = Utility.GetSafeString(auditLogRow["Notes"]);
							auditLogRecord.OfficeId = Utility.GetSafeInt(auditLogRow["OfficeID"]);
							auditLogRecord.PatientId = Utility.GetSafeInt(auditLogRow["PatientID"]);
							auditLogRecord.TargetUserId = Utility.GetSafeInt(auditLogRow["UserID"]);
							auditLogRecord.UserName = Utility.GetSafeString(auditLogRow["Username"]);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				throw new DataAccessException("Could not get the audit log record from database.", e);
			}

			return auditLogRecord;
		}
		
	}
}
