/*
 * Wraps four stored procedures for upload scheduling behind IUploadScheduleManagerDataAccess:
 * logging an upload against a timeslot, loading a client's granted and used quantities for a date,
 * checking whether a machine has high priority jobs pending, and finding a reservation slot. Each
 * method gets a command from DBEncore, inherited from DALBase, binds named parameters, and runs
 * it. Results come back either as reader rows or as output parameters. Any exception is rethrown
 * as DataAccessException with the original as its inner exception. The class declares no fields of
 * its own.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

using Encore.DAL.Interface;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using RI.Encore.Web.Containers.ScheduleMgmt;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// CA1812 flags internal classes that the analyzer sees no code instantiate; this attribute
    /// silences it for this class.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class UploadScheduleManagerDataAccess : DALBase, IUploadScheduleManagerDataAccess
    {
        #region Constructors

        public UploadScheduleManagerDataAccess()
        {
        }

        #endregion

        #region IUploadScheduleManagerDataAccess Members

        /// <summary>
        /// Writes one log row through InsertUploadScheduleLogEvent and returns nothing; a failure
        /// surfaces only as a DataAccessException.
        /// </summary>
        public void RecordReservationUsage
            (
            string identifier,
            int timeSlotId,
            int quantityUploaded,
            DateTime scheduledStart,
            DateTime actualTime,
            int sizeInBytesOfUpload
            )
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertUploadScheduleLogEvent"))
                {
                    command.AddInParameter("@Token", SqlDbType.NVarChar, identifier);
                    command.AddInParameter("@TimeslotID", SqlDbType.Int, timeSlotId);
                    command.AddInParameter("@ActualUploaded", SqlDbType.Int, quantityUploaded);
                    command.AddInParameter("@ScheduledStartDate", SqlDbType.DateTime, scheduledStart);
                    command.AddInParameter("@ActualStartDate", SqlDbType.DateTime, actualTime);
                    // The same actualTime is passed as both start and finish, so every logged
                    // event has zero duration.
                    command.AddInParameter("@FinishDate", SqlDbType.DateTime, actualTime);
                    // This path always records the upload as not a walk-in.
                    command.AddInParameter("@Walkin", SqlDbType.Bit, 0);
                    command.AddInParameter("@SizeInBytes", SqlDbType.Int, sizeInBytesOfUpload);

                    // The using block disposes the command after the call, but unlike
                    // GetClientReservations this method never calls Disconnect.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not record schedule usage event", exception);
            }
        }

        public ClientScheduledReservations GetClientReservations(string tokenValue, DateTime date)
        {
            // The result object is built before the query, so a token with no rows for the date
            // still returns a valid, empty reservation set for that date.
            ClientScheduledReservations reservations = new ClientScheduledReservations(date);

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetUploadSchedule"))
                {
                    command.AddInParameter("@Token", SqlDbType.NVarChar, tokenValue);
                    command.AddInParameter("@TimeslotDate", SqlDbType.DateTime, date);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // Each row adds one timeslot entry, so the set holds as many entries as
                        // the procedure returns rows.
                        while (reader.Read())
                        {
                            int timeslot = Utility.GetSafeInt(reader["TimeslotID"]);
                            int quantityGranted = Utility.GetSafeInt(reader["QuantityGranted"]);
                            int quantityUsed = Utility.GetSafeInt(reader["QuantityUsed"]);

                            reservations.Add(timeslot, quantityGranted, quantityUsed);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve reservations for client", exception);
            }
            finally
            {
                // Runs on both success and failure, after the reader and command are disposed, so
                // the connection is released even when a row fails to convert.
                DBEncore.Disconnect();
            }

            return reservations;
        }

        public bool HasHighPriorityJobsToDo(int highPriorityMax, string machineID)
        {
            bool hasHighPriorityJobs = false;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("HasHighPriorityJobsToDo"))
                {
                    command.AddInParameter("@MachineID", SqlDbType.NVarChar, machineID);
                    command.AddInParameter("@HighPriorityMax", SqlDbType.Int, highPriorityMax);

                    // The output is declared as a one-byte TinyInt, which matches its size
                    // argument of 1.
                    command.AddOutParameter("@Result", SqlDbType.TinyInt, 1);

                    DBEncore.ExecuteNonQuery(command);

                    // The parameter is looked up without the @ prefix, and only an exact value of
                    // 1 counts as true; 0 or any other value gives false.
                    hasHighPriorityJobs = Utility.GetSafeInt(command.GetParameterValue("Result")) == 1;
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve high priority job status", exception);
            }

            return hasHighPriorityJobs;
        }

        public void FindReservationSlot
            (
            string identifier,
            bool highPriorityRequest,
            int startTimeSlot,
            DateTime startDate,
            out int foundTimeSlot,
            out DateTime foundDate
            )
        {
            // These starting values satisfy the out-parameter rule and are replaced once the
            // procedure's outputs are read.
            foundTimeSlot = -1;
            foundDate = DateTime.MinValue;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("FindReservationSlot"))
                {
                    command.AddInParameter("@Token", SqlDbType.NVarChar, identifier);
                    command.AddInParameter("@HighPriorityRequest", SqlDbType.Bit, highPriorityRequest);
                    command.AddInParameter("@StartTimeslotID", SqlDbType.Int, startTimeSlot);
                    command.AddInParameter("@StartTimeslotDate", SqlDbType.DateTime, startDate);

                    // The timeslot comes back as a SmallInt, so GetSafeShort reads it and widens
                    // it to int for foundTimeSlot.
                    command.AddOutParameter("@TimeslotID", SqlDbType.SmallInt, 2);
                    command.AddOutParameter("@TimeslotDate", SqlDbType.DateTime, 4);

                    DBEncore.ExecuteNonQuery(command);

                    foundTimeSlot = Utility.GetSafeShort(command.GetParameterValue("TimeslotID"));
                    // The date is read from the output parameter, so foundDate may differ from the
                    // startDate passed in.
                    foundDate = Utility.GetSafeDateTime(command.GetParameterValue("TimeslotDate"));
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve high priority job status", exception);
            }
        }

        #endregion
    }
}
