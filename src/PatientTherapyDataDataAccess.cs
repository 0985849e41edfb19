/*
 * Reads and writes patient therapy and compliance records in SQL Server, with most methods running
 * one named stored procedure built from DBEncore. Each method binds the caller's values, often
 * with the Username or CompanyID inherited from DALBase. It then executes the command and maps
 * output parameters, reader rows or the first DataTable row into a return value or onto the object
 * passed in. Failures in the database work are rethrown as DataAccessException with the patient or
 * interaction id in the message and the original as inner exception. Insert methods write the
 * generated interaction id and GUID back onto their argument. Reassigning a download also
 * publishes an event, using the two injected data-access objects and the publisher held in fields.
 */
using System;
using System.Web;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Encore.Utilities;
using System.Data.SqlClient;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Encore.Exception;
using Encore.DI;
using Encore.DAL.Interface;
using Encore.SqlServer.Contract;
using Encore.DAL.Interface.PatientTherapyData;
using Encore.Logger;
using Zentevik.Obtedex.TherapyDataContainers;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;

namespace Encore.DAL.SQLServer
{
    using Exception = System.Exception;

	/// <summary>
	/// SQL Server object for handling Patient Therapy Data
	/// </summary>
	public class PatientTherapyDataDataAccess : DALBase, IPatientTherapyDataDataAccess
	{
        /// <summary>
        /// Resolved by string key from DIContext when an instance is constructed. The explicit cast
        /// throws InvalidCastException if the registered object is of another type. Only
        /// ReassignPatientDownloadCompliance uses this field, to look up the reassigned
        /// interaction's key for the published event.
        /// </summary>
        IPTDDataAccess _ptdDataAccess = (IPTDDataAccess)DIContext.GetObject("PTDDataAccess");
        /// <summary>
        /// Resolved the same way as the field above. It is used only to turn the target patient id
        /// into that patient's GUID when an interaction is reassigned.
        /// </summary>
        IPatientDataAccess _patientDataAccess = (IPatientDataAccess)DIContext.GetObject("PatientDataAccess");
        /// <summary>
        /// Each data-access instance creates its own publisher. It sends the
        /// TherapyDataReceivedEvent raised after a successful reassignment.
        /// </summary>
        private IEventPublisher _publisher = new FrameworkEventPublisher();

        /// <summary>
        /// Marks one day as inactive for the patient by running InsertInactiveDay. IncludeDay runs
        /// the matching delete with the same three parameters, and GetInactiveDaysByPatient reads
        /// the stored days back. The DateTime is passed unchanged, time part included.
        /// </summary>
        public void ExcludeDay(int patientID, DateTime date)
        {
            ArgumentValidator.CheckForNullReference(date, "date");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertInactiveDay"))
                {
                    // Username is the acting user inherited from DALBase, not a method argument,
                    // so the procedure records whoever the data-access object was set up for.
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InactiveDate", SqlDbType.DateTime, date);

                    // Non-query execution: nothing is read back, so success is known only by the
                    // absence of an exception.
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch(Exception exp)
            {
                // Any failure is wrapped with the patient id so callers handle a single exception
                // type. The database error stays available as the inner exception.
                throw new DataAccessException("Could not exclude day for patient " + patientID, exp);
            }
        }

        /// <summary>
        /// Reverses ExcludeDay by running DeleteInactiveDay with the same user, patient and date
        /// parameters, so the day counts as active again.
        /// </summary>
        public void IncludeDay(int patientID, DateTime date)
        {
            ArgumentValidator.CheckForNullReference(date, "date");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteInactiveDay"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InactiveDate", SqlDbType.DateTime, date);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception exp)
            {
                // Wrapped the same way as ExcludeDay, with its own message, so a log shows which
                // direction of the toggle failed.
                throw new DataAccessException("Could not include day for patient " + patientID, exp);
            }
        }

        /// <summary>
        /// Streams every row of GetInactiveDaysByPatient into a list, in the order the procedure
        /// returns them. With no rows, the empty list created here is returned, not null.
        /// </summary>
        public IList<DateTime> GetInactiveDaysByPatient(int patientID)
        {
            IList<DateTime> inactiveDays = new List<DateTime>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInactiveDaysByPatient"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                             // Each row contributes one date taken from the InactiveDayDate column
                             // through the GetSafeDateTime extension.
                             DateTime inactiveDay = dataReader["InactiveDayDate"].GetSafeDateTime();
                             inactiveDays.Add(inactiveDay);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve inactive days for patient " + patientID, e);
            }
            finally
            {
                // Disconnect runs in finally, after the reader's using block has disposed it, so
                // it runs both on success and when the DataAccessException is thrown. Only the
                // three reader-based methods in this class call it.
                DBEncore.Disconnect();
            }
         
            return inactiveDays;
        }

        /// <summary>
        /// Same shape as GetInactiveDaysByPatient, but reads the WaveFormDataDayDate column of
        /// GetWaveFormDataDaysByPatient into a list that is empty, not null, when there are no
        /// rows.
        /// </summary>
        public IList<DateTime> GetWaveFormDataDaysByPatient(int patientID)
        {
            IList<DateTime> waveFormDataDays = new List<DateTime>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetWaveFormDataDaysByPatient"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            DateTime waveFormDataDay = dataReader["WaveFormDataDayDate"].GetSafeDateTime();
                            waveFormDataDays.Add(waveFormDataDay);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve wave form data days for patient " + patientID, e);
            }
            finally
            {
                // Disconnect again follows the reader's disposal on every path, matching the other
                // reader-based methods.
                DBEncore.Disconnect();
            }

            return waveFormDataDays;
        }

		/// <summary>
		/// Gets a patient's compliance based on usage data.
		/// </summary>
		/// <param name="patientID">The patient the compliance is for.</param>
		/// <returns>The patient's compliance.</returns>
        public PatientCompliance GetPatientCompliance(int patientID)
        {
            // Only the five output parameters of RecalculatePatientSummarizedDataByPatient are
            // used; no rows are read. The object starts with default values, and UsageAsOfDate
            // keeps its default unless the date check below accepts the output.
            var compliance = new PatientCompliance();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("RecalculatePatientSummarizedDataByPatient"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // BaseDaysCompliance comes back as SmallInt and is read through GetSafeInt. It
                    // becomes the divisor for the average whenever the inclusive range is longer
                    // than it.
                    cmd.AddOutParameter("@BaseDaysCompliance", SqlDbType.SmallInt);
                    cmd.AddOutParameter("@TotalUsageInSeconds", SqlDbType.Int);
                    cmd.AddOutParameter("@ComplianceQuickScore", SqlDbType.Int);
                    cmd.AddOutParameter("@UsageAsOfDate", SqlDbType.Date);
                    cmd.AddOutParameter("@DateRangeInclusive", SqlDbType.Int);
                    DBEncore.ExecuteNonQuery(cmd);

                    // Seconds become a TimeSpan so hours can be derived from TotalMinutes.
                    // Example: 5400 seconds is 90 minutes. TotalHoursUsed is (int)(90 / 60) = 1,
                    // truncated toward zero, while the average below keeps the fraction 1.5.
                    TimeSpan totalSeconds = TimeSpan.FromSeconds(Utility.GetSafeInt(cmd.GetParameterValue("@TotalUsageInSeconds")));
                    int baseDaysCompliance = Utility.GetSafeInt(cmd.GetParameterValue("@BaseDaysCompliance"));

                    compliance.DateRangeInclusive = Utility.GetSafeInt(cmd.GetParameterValue("@DateRangeInclusive"));

                    compliance.TotalHoursUsed = (int)(totalSeconds.TotalMinutes / 60);

                    // The average divides by the smaller of the two day counts. Example: 36000
                    // seconds (10 hours) with DateRangeInclusive 5 and base days 4 gives 10 / 4 =
                    // 2.5. With DateRangeInclusive 3 and base days 4 it gives 10 / 3 ≈ 3.33. Equal
                    // counts take the else branch. Because 60d makes the division double, a zero
                    // divisor gives Infinity, or NaN when usage is also zero, not an exception.
                    if (compliance.DateRangeInclusive > baseDaysCompliance)
                    {
                        compliance.AverageHoursUsed = (totalSeconds.TotalMinutes / 60d) / baseDaysCompliance;
                    }
                    else
                    {
                        compliance.AverageHoursUsed = (totalSeconds.TotalMinutes / 60d) / compliance.DateRangeInclusive;
                    }

                    // The quick score output is exposed as CompliancePercentage, converted through
                    // GetSafeInt.
                    compliance.CompliancePercentage = Utility.GetSafeInt(cmd.GetParameterValue("@ComplianceQuickScore"));

                    // The output's string form is passed to IsSqlDateTime before conversion. When
                    // that check rejects it, UsageAsOfDate is left unset rather than given a
                    // converted value.
                    if (Utility.IsSqlDateTime(cmd.GetParameterValue("@UsageAsOfDate").ToString()))
                    {
                        compliance.UsageAsOfDate = Utility.GetSafeDateTime(cmd.GetParameterValue("@UsageAsOfDate"));
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance statistics", e);
            }

            return compliance;
        }

		/// <summary>
		/// Gets a list of all therapy data for a given patient.
		/// </summary>
		/// <param name="patientID">The patient the therapy data should be retrieved for.</param>
		/// <returns>The list of all therapy data available.</returns>
        public IList<TherapyData> GetAvailableTherapyData(int patientID)
        {
            // Builds one TherapyData per row of GetAvailableTherapyData, in row order. An empty
            // list, never null, comes back when the patient has no data.
            IList<TherapyData> data = new List<TherapyData>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAvailableTherapyData"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            var therapyData = new TherapyData();
                            therapyData.DownloadSourceID = dataReader["DownloadSourceID"].GetSafeInt();
                            therapyData.LastSessionTime = dataReader["LastSessionTime"].GetSafeDateTime();
                            therapyData.FirstSessionTime = dataReader["FirstSessionTime"].GetSafeDateTime();

                            // Casting an int to an enum does not throw in C#, even for an
                            // undefined number. An unknown DeviceID therefore still yields a
                            // value, and ConvertEnumToString decides its text.
                            var deviceTypeId = (DeviceType)dataReader["DeviceID"].GetSafeInt();
                            therapyData.UnitModel = Utility.ConvertEnumToString(deviceTypeId);

                            // The stored unit mode is first mapped to a therapy mode by
                            // TherapyModeUtilities.MapUnitMode. The description shows that mapped
                            // mode, not the raw unit mode.
                            var unitModeId = (UnitModes)dataReader["UnitModeID"].GetSafeInt();
                            var therapyMode = TherapyModeUtilities.MapUnitMode(unitModeId);
                            therapyData.UnitModeDescription = Utility.ConvertEnumToString(therapyMode);

                            therapyData.Suspect = dataReader["Suspect"].GetSafeBoolean();
                            therapyData.InteractionID = dataReader["InteractionID"].GetSafeInt();
                            therapyData.InteractionDate = dataReader["InteractionDate"].GetSafeDateTime();
                            data.Add(therapyData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve therapy data for patient " + patientID, e);
            }
            finally
            {
                // As in the other reader-based methods, Disconnect follows disposal of the reader
                // on both the success and failure paths.
                DBEncore.Disconnect();
            }

            return data;
        }


		/// <summary>
		/// Gets the amount of time a patient has used their therapy device.
		/// </summary>
		/// <param name="patientId">The patient to query.</param>
		/// <returns>The patient's usage time.</returns>
        public TimeSpan GetUsageTime(int patientId)
        {
            // Starts at zero and is replaced by the duration output when the procedure succeeds. A
            // failure throws, so zero is not returned as an error marker.
            TimeSpan time = TimeSpan.Zero;

			try
			{
				using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientDataDuration"))
				{
					cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
					// Start and end outputs are bound as well; this method reads only the
					// duration.
					cmd.AddOutParameter("@DurationInSeconds", SqlDbType.Int);
					cmd.AddOutParameter("@StartTime", SqlDbType.DateTime);
					cmd.AddOutParameter("@EndTime", SqlDbType.DateTime);

					DBEncore.ExecuteNonQuery(cmd);

					var durationInSeconds = cmd.GetParameterValue("DurationInSeconds").GetSafeInt();
					// Example: 7200 seconds becomes a TimeSpan of two hours.
					time = TimeSpan.FromSeconds(durationInSeconds);
				}
			}
			catch (Exception e)
			{
				throw new DataAccessException("Could not retrieve usage data duration for patient " + patientId, e);
			}

            return time;
        }
        /// <summary>
        /// Runs the same GetPatientDataDuration procedure as GetUsageTime. Instead of the raw
        /// duration, it returns a span of whole days that covers the first and last therapy days
        /// after both are shifted by the sleep-zone hours and the time-zone offset.
        /// </summary>
        public TimeSpan GetUsageTimeWithSleepZone(int patientId, int sleepZoneOffset, double tzOffset)
        {
            TimeSpan time = TimeSpan.Zero;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientDataDuration"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddOutParameter("@DurationInSeconds", SqlDbType.Int);
                    cmd.AddOutParameter("@StartTime", SqlDbType.DateTime);
                    cmd.AddOutParameter("@EndTime", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(cmd);

                    var durationInSeconds = cmd.GetParameterValue("DurationInSeconds").GetSafeInt();
                    var startTime = cmd.GetParameterValue("StartTime").GetSafeDateTime();
                    var endTime = cmd.GetParameterValue("EndTime").GetSafeDateTime();
                    // Subtracting sleepZoneOffset hours moves times within that many hours after
                    // midnight back onto the previous calendar date. The .Date calls below then
                    // place them on the earlier day.
                    startTime -= TimeSpan.FromHours(sleepZoneOffset);
                    endTime -= TimeSpan.FromHours(sleepZoneOffset);
                    //Calculate off the First Start of therapy day in TZ neutral and last therapy day end-of-day in TZ neutral
                    startTime += TimeSpan.FromHours(tzOffset);
                    endTime += TimeSpan.FromHours(tzOffset);
                    // Example with tzOffset 0 and sleepZoneOffset 4: a start at 01:00 on day D
                    // becomes 21:00 on D-1, and an end at 03:00 on D+2 becomes 23:00 on D+1.
                    // StartDayNeutral is midnight of D-1, LastDayNeutral is midnight of D+2, and
                    // the result is exactly three days.
                    var StartDayNeutral = startTime.Date;
                    // Adding one day makes the last day count in full. A start and end on the same
                    // shifted date yield one day rather than zero.
                    var LastDayNeutral = endTime.Date.AddDays(1);
                    var TimeToConsider = LastDayNeutral.Subtract(StartDayNeutral);
                    time = TimeToConsider;
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve usage data duration for patient " + patientId, e);
            }

            return time;
        }
		/// <summary>
		/// Updates a patient's usage score.
		/// </summary>
		/// <param name="patientId">The patient to update.</param>
		/// <param name="usageScore">The usage score.</param>
        /// <param name="usageDays">The usage days.</param>
        /// <param name="username">The username doing the update.</param>
        public void UpdateUsageScore(int patientId, int? usageScore, int? usageDays, string username)
        {
            // The nullable scores go straight to TinyInt parameters, a SQL type that holds 0 to
            // 255. The acting user is the username argument, not the inherited Username.
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateUsageScore"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    // The usage score is sent as @UsagePercentage, the same parameter name
                    // UpdateQuickAndUsageScores uses for its percentage.
                    cmd.AddInParameter("@UsagePercentage", SqlDbType.TinyInt, usageScore);
                    cmd.AddInParameter("@UsageDays", SqlDbType.TinyInt, usageDays);
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not update usage score and usage days for patient: " + patientId, e);
            }
        }

        /// <summary>
        /// Writes usage percentage, usage days and quick score together in one
        /// UpdateQuickAndUsageScore call, so the three values are stored by a single execution.
        /// </summary>
        public void UpdateQuickAndUsageScores(int patientId, int? usagePercentage, int? totalDaysUsageScore, int? quickScore, string username, int? companyID = null)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateQuickAndUsageScore"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddInParameter("@UsagePercentage", SqlDbType.TinyInt, usagePercentage);
                    cmd.AddInParameter("@UsageDays", SqlDbType.TinyInt, totalDaysUsageScore);
                    cmd.AddInParameter("@QuickScore", SqlDbType.TinyInt, quickScore);
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    
                    // @CompanyID is bound only when a value is given. With null, the parameter is
                    // left off the command entirely rather than sent as DBNull.
                    if (companyID.HasValue)
                    {
                        cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    }

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not update usage score and usage days for patient: " + patientId, e);
            }
        }

       
        /// <summary>
        /// Stores the best 30-day window's start and end and a CMS compliance percentage through
        /// UpdatePatientSummarizedData, acting as the inherited Username. The float percentage is
        /// bound as SqlDbType.Float.
        /// </summary>
        public void UpdateBest30DayPeriod(int patientId, DateTime startDate, DateTime endDate,float cmsCompliancePercent)
        {

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdatePatientSummarizedData"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddInParameter("@Best30StartDate", SqlDbType.DateTime, startDate);
                    cmd.AddInParameter("@Best30EndDate", SqlDbType.DateTime, endDate);
                    cmd.AddInParameter("@CMSCompliancePercentage", SqlDbType.Float, cmsCompliancePercent);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not update Best30DayStant and EndDate period  for patient: " + patientId, e);
            }
        }

        /// <summary>
        /// Gets the last compliance date (TherapyDate) for the patient.
        /// </summary>
        /// <param name="patientID">The patient id to query.</param>
        /// <returns>The date of last compliance data for the patient.</returns>
        public DateTime? GetLastComplianceDate(int patientID)
        {
            // Stays null when the output is DBNull. The as operator to DateTime? turns any value
            // that is not a DateTime, DBNull included, into null instead of throwing.
            DateTime? lastEndDate = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetLastComplianceDateByPatient"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddOutParameter("@LastEndDate", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(cmd);
                    lastEndDate = cmd.GetParameterValue("LastEndDate") as DateTime?;

                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve last compliance date for patient " + patientID, e);
            }

            return lastEndDate;
        }

        #region Summarized Patient Data Access Code

        /// <summary>
        /// Fetches four timestamps in one call through output parameters. Each uses as DateTime?,
        /// so a missing database value arrives as null. The out arguments are assigned only on
        /// success; on failure the method throws, so callers never read them unassigned.
        /// </summary>
        public void GetPatientTherapyDataEndPoints(int patientID, out DateTime? firstModemCall, out DateTime? lastModemCall,
            out DateTime? firstTherapyDate, out DateTime? lastTherapyDate)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientTherapyDataEndPoints"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddOutParameter("@FirstModemCall", SqlDbType.DateTime);
                    cmd.AddOutParameter("@LastModemCall", SqlDbType.DateTime);
                    cmd.AddOutParameter("@FirstTherapyDate", SqlDbType.DateTime);
                    cmd.AddOutParameter("@LastTherapyDate", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(cmd);
                    firstModemCall = cmd.GetParameterValue("FirstModemCall") as DateTime?;
                    lastModemCall = cmd.GetParameterValue("LastModemCall") as DateTime?;
                    firstTherapyDate = cmd.GetParameterValue("FirstTherapyDate") as DateTime?;
                    lastTherapyDate = cmd.GetParameterValue("LastTherapyDate") as DateTime?;

                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve therapy data endpoints for patient " + patientID, e);
            }
        }

        #endregion

        #region VIC90 Data Access Code

        /// <summary>
        /// Inserts the compliance vic data.
        /// </summary>
        /// <param name="complianceVICdata">The compliance VIC interaction data.</param>
        public void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata)
        {
            // Delegates with the inherited Username as the acting user.
            InsertComplianceVICData(complianceVICdata, Username);
        }

        /// <summary>
        /// Inserts a VIC compliance interaction and writes the generated interaction id and GUID
        /// back onto complianceVICdata. The caller's object is therefore changed by the call.
        /// </summary>
        public void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata, string userName)
        {
            try
            {
                // A null or empty userName falls back to the inherited Username. An explicit empty
                // string behaves the same as the one-argument overload.
                if (String.IsNullOrEmpty(userName))
                {
                    userName = Username;
                }
                
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertComplianceVIC"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, userName);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, complianceVICdata.PatientID);
                    cmd.AddInParameter("@InteractionTypeID", SqlDbType.Int, complianceVICdata.InteractionType);
                    cmd.AddInParameter("@InteractionTime", SqlDbType.DateTime, complianceVICdata.InteractionTime);
                    cmd.AddInParameter("@DaysMoreThan4Hours", SqlDbType.Int, complianceVICdata.DaysMoreThan4Hours);
                    cmd.AddInParameter("@Checkcode", SqlDbType.VarChar, complianceVICdata.Checkcode);
                    cmd.AddInParameter("@ProvidedBy", SqlDbType.VarChar, complianceVICdata.ProvidedBy);
                    cmd.AddInParameter("@RecordedBy", SqlDbType.VarChar, complianceVICdata.RecordedBy);
                    cmd.AddInParameter("@StartDateFromDevice", SqlDbType.DateTime, complianceVICdata.StartDateFromDevice);
                    // A CreatedByPersonID of zero or below counts as no creator and is sent as
                    // DBNull, so the column is null rather than 0 or a negative id.
                    if (complianceVICdata.CreatedByPersonID > 0)
                    {
                        cmd.AddInParameter("@CreatedBy", SqlDbType.Int, complianceVICdata.CreatedByPersonID);
                    }
                    else
                    {
                        cmd.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
                    }
                    // Output sizes of 4 and 16 bytes match the storage sizes of SQL int and
                    // uniqueidentifier.
                    cmd.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);

                    // Read after execution: GetSafeInt and GetSafeGuid convert the generated id
                    // and GUID that the procedure assigned to the new interaction.
                    complianceVICdata.InteractionID = Utility.GetSafeInt(cmd.GetParameterValue("@InteractionID"));
                    complianceVICdata.InteractionGUID = Utility.GetSafeGuid(cmd.GetParameterValue("@InteractionGUIDout"));
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not insert compliance VIC data for patient " + complianceVICdata.PatientID, e);
            }
        }

        /// <summary>
        /// Inserts the compliance vic90 data.
        /// </summary>
        /// <param name="complianceVIC90data">The compliance VIC90 interaction data.</param>
        public void InsertComplianceVIC90Data(ComplianceVIC90InteractionData complianceVIC90data)
        {
            InsertComplianceVIC90Data(complianceVIC90data, Username);
        }

        /// <summary>
        /// Unlike the VIC insert, most optional values are left off the command when they are null,
        /// rejected by IsSqlDateTime or, for CreatedBy, not positive. They are not sent as DBNull.
        /// Username, PatientID, StartDate, EndDate, the average, both flags and VIC90Code are
        /// always bound.
        /// </summary>
        public void InsertComplianceVIC90Data(ComplianceVIC90InteractionData complianceVIC90data, string userName)
        {
            try
            {
                // Same fallback as the VIC insert: a null or empty userName becomes the inherited
                // Username.
                if (String.IsNullOrEmpty(userName))
                {
                    userName = Username;
                }

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertComplianceVIC90"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, userName);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, complianceVIC90data.PatientID);

                    DateTime interactionTime = complianceVIC90data.InteractionTime;
                    // Only a value IsSqlDateTime accepts is bound. Otherwise @InteractionTime is
                    // omitted and the procedure receives no value for it.
                    if (Utility.IsSqlDateTime(interactionTime))
                    { 
                        cmd.AddInParameter("@InteractionTime", SqlDbType.DateTime, complianceVIC90data.InteractionTime);
                    }

                    if (complianceVIC90data.ProvidedBy != null)
                    {
                        cmd.AddInParameter("@ProvidedBy", SqlDbType.VarChar, complianceVIC90data.ProvidedBy);
                    }

                    if (complianceVIC90data.RecordedBy != null)
                    {
                        cmd.AddInParameter("@RecordedBy", SqlDbType.VarChar, complianceVIC90data.RecordedBy);
                    }

                    // Same positive-id rule as the VIC insert, but here a non-positive id omits
                    // @CreatedBy instead of sending DBNull.
                    if (complianceVIC90data.CreatedByPersonID > 0)
                    {
                        cmd.AddInParameter("@CreatedBy", SqlDbType.Int, complianceVIC90data.CreatedByPersonID);
                    }

                    DateTime lastUpdateTime = complianceVIC90data.LastUpdateTime;
                    // LastUpdateTime follows the same screening as InteractionTime: it is bound
                    // only when IsSqlDateTime accepts it.
                    if (Utility.IsSqlDateTime(lastUpdateTime))
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, complianceVIC90data.LastUpdateTime);
                    }

                    // The nullable counts are compared with null, not zero. A count of 0 is still
                    // sent, and only a missing count is left off.
                    if (complianceVIC90data.CompliantDaysIn90DayPeriod != null)
                    {
                        cmd.AddInParameter("@CompliantDays", SqlDbType.TinyInt, complianceVIC90data.CompliantDaysIn90DayPeriod);
                    }

                    if (complianceVIC90data.DaysWithUsageIn90DayPeriod != null)
                    {
                        cmd.AddInParameter("@DaysWithUsage", SqlDbType.TinyInt, complianceVIC90data.DaysWithUsageIn90DayPeriod);
                    }
                    
                    // Start and end are bound as SqlDbType.Date, which stores no time of day, so
                    // any time part on these values does not reach the column.
                    cmd.AddInParameter("@StartDate", SqlDbType.Date, complianceVIC90data.StartDate);
                    cmd.AddInParameter("@EndDate", SqlDbType.Date, complianceVIC90data.EndDate);
                    if (complianceVIC90data.Best30StartDate != null)
                    {
                        cmd.AddInParameter("@Best30StartDate", SqlDbType.Date, complianceVIC90data.Best30StartDate);
                    }

                    if (complianceVIC90data.Best30EndDate != null)
                    {
                        cmd.AddInParameter("@Best30EndDate", SqlDbType.Date, complianceVIC90data.Best30EndDate);
                    }

                    // CompliantDaysIn30DayPeriod is sent as @Best30CompliantDays.
                    // LoadComplianceVIC90Data maps the same column name back to this property.
                    if (complianceVIC90data.CompliantDaysIn30DayPeriod != null)
                    {
                        cmd.AddInParameter("@Best30CompliantDays", SqlDbType.TinyInt, complianceVIC90data.CompliantDaysIn30DayPeriod);
                    }
                    
                    cmd.AddInParameter("@AverageTherapyHoursPerDay", SqlDbType.Decimal, complianceVIC90data.AverageTherapyHoursPerDay);
                    cmd.AddInParameter("@AverageCode", SqlDbType.Bit, complianceVIC90data.AverageCode);
                    cmd.AddInParameter("@RangeAchieved", SqlDbType.Bit, complianceVIC90data.NinetyDayRangeAchieved);
                    cmd.AddInParameter("@VIC90Code", SqlDbType.NVarChar, complianceVIC90data.VIC90Code);

                    // Same output pair as the VIC insert. The generated id and GUID are copied
                    // onto complianceVIC90data after execution.
                    cmd.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);

                    complianceVIC90data.InteractionID = Utility.GetSafeInt(cmd.GetParameterValue("@InteractionID"));
                    complianceVIC90data.InteractionGUID = Utility.GetSafeGuid(cmd.GetParameterValue("@InteractionGUIDout"));
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not insert compliance VIC90 data for patient " + complianceVIC90data.PatientID, e);
            }
        }

		/// <summary>
		/// Insert the phone in data.
		/// </summary>
		/// <param name="picd">The phone in data.</param>
        public void InsertPhoneInData(PhoneInComplianceInteractionData picd)
        {
            // Delegates with the inherited Username as the acting user.
            InsertPhoneInData(picd, Username);
        }
        /// <summary>
        /// Inserts a phone-in compliance interaction with its therapy counters and averages. It
        /// then writes the generated interaction id and GUID back onto picd.
        /// </summary>
        public void InsertPhoneInData(PhoneInComplianceInteractionData picd, string userName)
        {
            try
            {
                
                // A null or empty userName falls back to the inherited Username, as in the other
                // insert overloads.
                if(String.IsNullOrEmpty(userName))
                {
                    userName = Username;
                }

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertPhoneInCompliance"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, picd.PatientID);
                    cmd.AddInParameter("@InteractionTypeID", SqlDbType.Int, picd.InteractionType);
                    cmd.AddInParameter("@InteractionTime", SqlDbType.DateTime, picd.InteractionTime);
                    cmd.AddInParameter("@TotalTherapyHours", SqlDbType.Float, picd.TotalTherapyHours);
                    cmd.AddInParameter("@TotalSessions4Hours", SqlDbType.Int, picd.TotalSessions4Hours);
                    cmd.AddInParameter("@Checksum", SqlDbType.Int, picd.Checksum);
                    cmd.AddInParameter("@HumidifierSettings", SqlDbType.Int, picd.HumidifierSetting);
                    cmd.AddInParameter("@TotalBlowerHours", SqlDbType.Float, picd.TotalBlowerHours);
                    cmd.AddInParameter("@TherapyStartDate", SqlDbType.DateTime, picd.TherapyStartDate);
                    cmd.AddInParameter("@Sessions4Hoursin7days", SqlDbType.Int, picd.SessionsMoreThan4HoursIn7Days);
                    cmd.AddInParameter("@Sessions4Hoursin30days", SqlDbType.Int, picd.SessionsMoreThan4HoursIn30Days);
                    cmd.AddInParameter("@TherapyHours7DayAvg", SqlDbType.Float, picd.TherapyHours7DayAverage);
                    cmd.AddInParameter("@TherapyHours30DayAvg", SqlDbType.Float, picd.TherapyHours30DayAverage);

                    // A non-positive CreatedByPersonID is sent as DBNull, the same rule as the VIC
                    // insert.
                    if (picd.CreatedByPersonID > 0)
                    {
                        cmd.AddInParameter("@CreatedBy", SqlDbType.Int, picd.CreatedByPersonID);
                    }
                    else
                    {
                        cmd.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
                    }

                    // A LastUpdateTime that IsSqlDateTime rejects is sent as DBNull rather than
                    // omitted, so @LastUpdateTime is always present on this command.
                    if (Utility.IsSqlDateTime(picd.LastUpdateTime))
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, picd.LastUpdateTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    cmd.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);

                    // Generated id and GUID are copied onto picd after execution, so the caller
                    // reads them from its own object.
                    picd.InteractionID = Utility.GetSafeInt(cmd.GetParameterValue("InteractionID"));
                    picd.InteractionGUID = Utility.GetSafeGuid(cmd.GetParameterValue("InteractionGUIDout"));
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not insert phone in data for patient " + picd.PatientID, e);
            }
        }

		/// <summary>
		/// Gets the phone in data for the patient.
		/// </summary>
		/// <param name="patientID">The patient to get the data for.</param>
		/// <returns>The phone in data.</returns>
        public PhoneInComplianceInteractionData GetPhoneInData(int patientID)
        {
            // Returns a new, empty PhoneInComplianceInteractionData when the procedure finds
            // nothing, so callers cannot test for null to detect a missing record. When several
            // rows come back, only the first is used.
            var phoneInData = new PhoneInComplianceInteractionData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhoneInCompliance"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    // GetDataTable loads the whole result into memory before the rows are
                    // inspected.
                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        if(dataTable.Rows.Count > 0)
                        {
                            DataRow row = dataTable.Rows[0];

                            phoneInData.PatientID = Utility.GetSafeInt(row["PatientID"]);
                            phoneInData.InteractionID = Utility.GetSafeInt(row["InteractionID"]);
                            phoneInData.InteractionTime = Utility.GetSafeDateTime(row["InteractionTime"]);
                            phoneInData.TotalTherapyHours = Utility.GetSafeDouble(row["TotalTherapyHours"]);
                            phoneInData.TotalSessions4Hours = Utility.GetSafeInt(row["TotalSessions4Hours"]);
                            // Checksum is assigned only when the column holds a value. A database
                            // null leaves the property at whatever a new object starts with.
                            if (row["Checksum"] != DBNull.Value)
                            {
                                phoneInData.Checksum = Utility.GetSafeInt(row["Checksum"]);
                            }

                            phoneInData.HumidifierSetting = Utility.GetSafeInt(row["HumidifierSettings"]);
                            phoneInData.TotalBlowerHours = Utility.GetSafeDouble(row["TotalBlowerHours"]);
                            phoneInData.TherapyStartDate = Utility.GetSafeDateTime(row["TherapyStartDate"]);
                            phoneInData.TherapyHours7DayAverage = Utility.GetSafeDouble(row["TherapyHours7DayAvg"]);
                            phoneInData.TherapyHours30DayAverage = Utility.GetSafeDouble(row["TherapyHours30DayAvg"]);
                            phoneInData.SessionsMoreThan4HoursIn7Days = Utility.GetSafeInt(row["Sessions4HoursIn7Days"]);
                            phoneInData.SessionsMoreThan4HoursIn30Days = Utility.GetSafeInt(row["Sessions4HoursIn30Days"]);
                            // MarkClean and MarkOld run only after a row was loaded, so an object
                            // for a missing record keeps the state of a newly constructed one.
                            phoneInData.MarkClean();
                            phoneInData.MarkOld();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve phone in data for patient " + patientID, e);
            }

            return phoneInData;
        }


        /// <summary>
        /// Gets the phone in data for Interaction.
        /// </summary>
        /// <param name="interactionID">The Interaction.</param>
        /// <returns>The phone in data.</returns>
        public PhoneInComplianceInteractionData GetPhoneInDataByInteraction(int interactionID)
        {
            // Runs the same GetPhoneInCompliance procedure as GetPhoneInData, but binds
            // @InteractionID in place of @PatientID. This version also reads CreatedBy, and after
            // loading it calls only MarkOld.
            var phoneInData = new PhoneInComplianceInteractionData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhoneInCompliance"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        // No row means an empty object is returned, not null, as in the by-patient
                        // read.
                        if (dataTable.Rows.Count > 0)
                        {
                            DataRow row = dataTable.Rows[0];

                            phoneInData.PatientID = Utility.GetSafeInt(row["PatientID"]);
                            phoneInData.InteractionID = Utility.GetSafeInt(row["InteractionID"]);
                            phoneInData.InteractionTime = Utility.GetSafeDateTime(row["InteractionTime"]);
                            phoneInData.TotalTherapyHours = Utility.GetSafeDouble(row["TotalTherapyHours"]);
                            phoneInData.TotalSessions4Hours = Utility.GetSafeInt(row["TotalSessions4Hours"]);
                            if (row["Checksum"] != DBNull.Value)
                            {
                                phoneInData.Checksum = Utility.GetSafeInt(row["Checksum"]);
                            }

                            phoneInData.HumidifierSetting = Utility.GetSafeInt(row["HumidifierSettings"]);
                            phoneInData.TotalBlowerHours = Utility.GetSafeDouble(row["TotalBlowerHours"]);
                            phoneInData.TherapyStartDate = Utility.GetSafeDateTime(row["TherapyStartDate"]);
                            phoneInData.TherapyHours7DayAverage = Utility.GetSafeDouble(row["TherapyHours7DayAvg"]);
                            phoneInData.TherapyHours30DayAverage = Utility.GetSafeDouble(row["TherapyHours30DayAvg"]);
                            phoneInData.SessionsMoreThan4HoursIn7Days = Utility.GetSafeInt(row["Sessions4HoursIn7Days"]);
                            phoneInData.SessionsMoreThan4HoursIn30Days = Utility.GetSafeInt(row["Sessions4HoursIn30Days"]);
                            phoneInData.CreatedByPersonID = Utility.GetSafeInt(row["CreatedBy"]);
                            phoneInData.MarkOld();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve phone in data for interaction " + interactionID, e);
            }

            return phoneInData;
        }
        /// <summary>
        /// Gets the Compliance VIC Data for Interaction
        /// </summary>
        /// <param name="interactionID">The Interaction ID</param>
        /// <returns>The Compliance VIC Data</returns>
        public ComplianceVICInteractionData GetComplianceVICDataByInteraction(int interactionID)
        {
            // Loads one VIC interaction by id. A missing interaction yields an empty object rather
            // than null, and only the first row is read.
            var complianceVicInteractionData = new ComplianceVICInteractionData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetComplianceVICByInteractionID"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            DataRow row = dataTable.Rows[0];

                            complianceVicInteractionData.PatientID = Utility.GetSafeInt(row["PatientID"]);
                            complianceVicInteractionData.InteractionID = Utility.GetSafeInt(row["InteractionID"]);
                            complianceVicInteractionData.InteractionTime = Utility.GetSafeDateTime(row["InteractionTime"]);
                            complianceVicInteractionData.Checkcode = Utility.GetSafeString(row["Checkcode"]);
                            complianceVicInteractionData.DaysMoreThan4Hours = Utility.GetSafeInt(row["DaysMoreThan4Hours"]);
                            complianceVicInteractionData.StartDateFromDevice = Utility.GetSafeDateTime(row["StartDateFromDevice"]);
                            complianceVicInteractionData.ProvidedBy = Utility.GetSafeString(row["ProvidedBy"]);
                            complianceVicInteractionData.RecordedBy = Utility.GetSafeString(row["RecordedBy"]);
                            complianceVicInteractionData.CreatedByPersonID = Utility.GetSafeInt(row["CreatedBy"]);
                            // State markers are applied only when a row was found, after every
                            // property has been set.
                            complianceVicInteractionData.MarkClean();
                            complianceVicInteractionData.MarkOld();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance VIC data for interaction " + interactionID, e);
            }

            return complianceVicInteractionData;
        }

        /// <summary>
        /// Gets the Compliance VIC data for latest VIC interaction
        /// </summary>
        /// <param name="patientID">The patient.</param>
        /// <returns>The Compliance VIC data.</returns>
        public ComplianceVICInteractionData GetComplianceVICDataByPatient(int patientID)
        {
            // Same column mapping as the by-interaction read, but the procedure is asked by
            // patient. The first row it returns is the one loaded, so which interaction that is
            // depends on the procedure's ordering.
            var complianceVicInteractionData = new ComplianceVICInteractionData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetComplianceVICByPatientID"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            DataRow row = dataTable.Rows[0];

                            complianceVicInteractionData.PatientID = Utility.GetSafeInt(row["PatientID"]);
                            complianceVicInteractionData.InteractionID = Utility.GetSafeInt(row["InteractionID"]);
                            complianceVicInteractionData.InteractionTime = Utility.GetSafeDateTime(row["InteractionTime"]);
                            complianceVicInteractionData.Checkcode = Utility.GetSafeString(row["Checkcode"]);
                            complianceVicInteractionData.DaysMoreThan4Hours = Utility.GetSafeInt(row["DaysMoreThan4Hours"]);
                            complianceVicInteractionData.StartDateFromDevice = Utility.GetSafeDateTime(row["StartDateFromDevice"]);
                            complianceVicInteractionData.ProvidedBy = Utility.GetSafeString(row["ProvidedBy"]);
                            complianceVicInteractionData.RecordedBy = Utility.GetSafeString(row["RecordedBy"]);
                            complianceVicInteractionData.CreatedByPersonID = Utility.GetSafeInt(row["CreatedBy"]);
                            complianceVicInteractionData.MarkClean();
                            complianceVicInteractionData.MarkOld();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance VIC data for patient " + patientID, e);
            }

            return complianceVicInteractionData;
        }

        /// <summary>
        /// Gets the CompVIC compliance VIC for latest VIC90 interaction.
        /// </summary>
        /// <param name="patientID">The patient.</param>
        /// <returns>The CompVIC90 compliance VIC data.</returns>
        public ComplianceVIC90InteractionData GetComplianceVIC90DataLatestByPatient(int patientID)
        {
            // Starts empty; when a row exists, the object returned by LoadComplianceVIC90Data
            // replaces it. With no row, the empty object is returned, not null.
            var complianceVic90InteractionData = new ComplianceVIC90InteractionData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetLatestComplianceVIC90ByPatientID"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            DataRow row = dataTable.Rows[0];
                            complianceVic90InteractionData = LoadComplianceVIC90Data(row);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance VIC90 data for patient " + patientID, e);
            }

            return complianceVic90InteractionData;
        }

        /// <summary>
        /// Gets the compliance VIC90 data for an interaction.
        /// </summary>
        /// <param name="interactionID">The interaction for the patient.</param>
        /// <returns>The compliance VIC90 data.</returns>
        public ComplianceVIC90InteractionData GetComplianceVIC90DataByInteraction(int interactionID)
        {
            // Same pattern as the latest-by-patient read, but selects by interaction id through
            // GetComplianceVIC90ByInteractionID.
            var complianceVic90InteractionData = new ComplianceVIC90InteractionData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetComplianceVIC90ByInteractionID"))
                {
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            DataRow row = dataTable.Rows[0];
                            complianceVic90InteractionData= LoadComplianceVIC90Data(row);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance VIC90 data for interaction " + interactionID, e);
            }

            return complianceVic90InteractionData;
        }

        /// <summary>
        /// Gets the compliance VIC90 current and previous data for an patient.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <param name="interactionID">The interactionID.</param>
        /// <returns>The compliance VIC90 list.</returns>
        public IList<ComplianceVIC90InteractionData> GetComplianceVIC90DataCurrentAndPreviousByInteraction(int patientID, int interactionID)
        {
            // Maps every returned row in the order the procedure returns them, so which entry is
            // current and which previous depends on that order. The list is empty, never null,
            // when nothing matches.
            IList<ComplianceVIC90InteractionData> complianceList = new List<ComplianceVIC90InteractionData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetLatestVIC90Interactions"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        for (int ndx = 0; ndx < dataTable.Rows.Count; ndx++)
                        {
                            var complianceVic90InteractionData = new ComplianceVIC90InteractionData();
                            DataRow row = dataTable.Rows[ndx];
                            // Each row gets its own object from LoadComplianceVIC90Data, so the
                            // entries in the list are independent instances.
                            complianceVic90InteractionData = LoadComplianceVIC90Data(row);
                            complianceList.Add(complianceVic90InteractionData);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance VIC90 data for interaction " + interactionID, e);
            }

            return complianceList;
        }
        /// <summary>
        /// Loads the compliance VIC90 data.
        /// </summary>
        /// <param name="dr">The data row.</param>
        /// <returns>Compliance VIC90 Data.</returns>
        private ComplianceVIC90InteractionData LoadComplianceVIC90Data(DataRow dr)
        {
            // Shared mapper for all three VIC90 reads in this class, so a column added to those
            // procedures needs mapping only here. The day counts use GetSafeNullableByte and the
            // best-30 dates use GetSafeNullableDateTime. They stay nullable on the object,
            // matching the null checks InsertComplianceVIC90Data makes before binding them.
            var complianceVic90InteractionData = new ComplianceVIC90InteractionData();
            complianceVic90InteractionData.PatientID = Utility.GetSafeInt(dr["PatientID"]);
            complianceVic90InteractionData.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
            complianceVic90InteractionData.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
            complianceVic90InteractionData.VIC90Code = Utility.GetSafeString(dr["VIC90Code"]);
            complianceVic90InteractionData.CompliantDaysIn90DayPeriod = Utility.GetSafeNullableByte(dr["CompliantDays"]);
            complianceVic90InteractionData.CompliantDaysIn30DayPeriod = Utility.GetSafeNullableByte(dr["Best30CompliantDays"]);
            complianceVic90InteractionData.AverageTherapyHoursPerDay = Utility.GetSafeDouble(dr["AverageTherapyHoursPerDay"]);
            complianceVic90InteractionData.DaysWithUsageIn90DayPeriod = Utility.GetSafeNullableByte(dr["DaysWithUsage"]);
            complianceVic90InteractionData.StartDate = Utility.GetSafeDateTime(dr["StartDate"]);
            complianceVic90InteractionData.EndDate = Utility.GetSafeDateTime(dr["EndDate"]);
            complianceVic90InteractionData.Best30StartDate = Utility.GetSafeNullableDateTime(dr["Best30StartDate"]);
            complianceVic90InteractionData.Best30EndDate = Utility.GetSafeNullableDateTime(dr["Best30EndDate"]);
            complianceVic90InteractionData.ProvidedBy = Utility.GetSafeString(dr["ProvidedBy"]);
            complianceVic90InteractionData.RecordedBy = Utility.GetSafeString(dr["RecordedBy"]);
            complianceVic90InteractionData.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
            complianceVic90InteractionData.AverageCode = Utility.GetSafeBoolean(dr["AverageCode"]);
            complianceVic90InteractionData.NinetyDayRangeAchieved = Utility.GetSafeBoolean(dr["RangeAchieved"]);

            return complianceVic90InteractionData;
        }
        #endregion

        /// <summary>
        /// Update compliance related data for a patient
        /// </summary>
        /// <param name="patientId">Patient Id.</param>
        public void UpdateAllPatientSummarizedData(int patientId, string userName)
        {
            // Runs UpdateAllPatientSummarizedData for the patient as the given user; nothing is
            // read back. The one-argument overload below passes the inherited Username instead.
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateAllPatientSummarizedData"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not update patient summarized data for " + patientId, e);
            }
        }

        /// <summary>
        /// Delegates with the inherited Username as the acting user.
        /// </summary>
        public void UpdateAllPatientSummarizedData(int patientId)
        {
            UpdateAllPatientSummarizedData(patientId, Username);
        }

        /// <summary>
        /// Alter past compliance data for a patient
        /// </summary>
        /// <param name="picd">Phone In data</param>
        /// <param name="companyID">Company ID</param>
        /// <param name="username">username performing operation</param>
        public void InsertPhoneInDataDetails(PhoneInComplianceInteractionData picd, int companyID, string username)
        {
            // Attaches phone-in values to an interaction that already exists, identified by
            // picd.InteractionID. picd.PatientID is not sent and appears only in the error
            // message. Unlike InsertPhoneInData, no ids are read back and picd is not changed.
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertPhoneInComplianceData"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, picd.InteractionID);
                    cmd.AddInParameter("@TotalTherapyHours", SqlDbType.Float, picd.TotalTherapyHours);
                    cmd.AddInParameter("@TotalSessions4Hours", SqlDbType.Int, picd.TotalSessions4Hours);
                    cmd.AddInParameter("@Checksum", SqlDbType.Int, picd.Checksum);
                    cmd.AddInParameter("@HumidifierSettings", SqlDbType.Int, picd.HumidifierSetting);
                    cmd.AddInParameter("@TotalBlowerHours", SqlDbType.Float, picd.TotalBlowerHours);
                    cmd.AddInParameter("@TherapyStartDate", SqlDbType.DateTime, picd.TherapyStartDate);
                    cmd.AddInParameter("@TherapyHours7DayAvg", SqlDbType.Float, picd.TherapyHours7DayAverage);
                    cmd.AddInParameter("@TherapyHours30DayAvg", SqlDbType.Float, picd.TherapyHours30DayAverage);
                    cmd.AddInParameter("@Sessions4HoursIn7Days", SqlDbType.Int, picd.SessionsMoreThan4HoursIn7Days);
                    cmd.AddInParameter("@Sessions4HoursIn30Days", SqlDbType.Int, picd.SessionsMoreThan4HoursIn30Days);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not insert phone in data for patient " + picd.PatientID, e);
            }
        }

        /// <summary>
        /// Alter past compliance VIC data
        /// </summary>
        /// <param name="civd">Compliance VIC data</param>
        /// <param name="companyID">Company ID</param>
        /// <param name="username">username performing operation</param>
        public void InsertComplianceVICDetails(ComplianceVICInteractionData civd, int companyID, string username)
        {
            try
            {
                // Keyed by the existing civd.InteractionID plus the given company and user.
                // civd.PatientID is used only in the error message, and nothing is written back
                // onto civd.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertComplianceVICData"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, civd.InteractionID);
                    cmd.AddInParameter("@DaysMoreThan4Hours", SqlDbType.Int, civd.DaysMoreThan4Hours);
                    cmd.AddInParameter("@Checkcode", SqlDbType.NVarChar, civd.Checkcode);
                    cmd.AddInParameter("@ProvidedBy", SqlDbType.NVarChar, civd.ProvidedBy);
                    cmd.AddInParameter("@RecordedBy", SqlDbType.NVarChar, civd.RecordedBy);
                    cmd.AddInParameter("@StartDateFromDevice", SqlDbType.DateTime, civd.StartDateFromDevice);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not insert compliance vic data for patient " + civd.PatientID, e);
            }
        }
        
        /// <summary>
        /// Gets the first compliance date (TherapyDate, PatientSummarizedData.FirstComplianceDate) for the patient.
        /// </summary>
        /// <param name="patientID">The patient id to query.</param>
        /// <returns>The date of first compliance data for the patient.</returns>
        public DateTime? GetFirstComplianceDateByPatient(int patientID)
        {
            // Starts as null and ends as null both when the procedure returns no usable date and
            // when the converted value falls on DateTime.MinValue's date.
            DateTime? firstCmplDate = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetFirstComplianceDateByPatient"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddOutParameter("@FirstStartDate", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(cmd);
                    firstCmplDate = Utility.GetSafeDateTime(cmd.GetParameterValue("@FirstStartDate"));
                   
                    // Any result whose date equals DateTime.MinValue's date is turned into null.
                    // Callers therefore get null, never the minimum date, from this method.
                    if (firstCmplDate.Value.Date == DateTime.MinValue.Date)
                    {
                        firstCmplDate = null;
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance statistics", e);
            }            

            return firstCmplDate;
        }

        public DateTime? GetFirstUsageDateByPatient(int patientID)
        {
            // Same conversion and minimum-date-to-null rule as GetFirstComplianceDateByPatient,
            // but reads the output of GetFirstUsageDateByPatient.
            DateTime? firstCmplDate = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetFirstUsageDateByPatient"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddOutParameter("@FirstStartDate", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(cmd);
                    firstCmplDate = Utility.GetSafeDateTime(cmd.GetParameterValue("@FirstStartDate"));

                    if (firstCmplDate.Value.Date == DateTime.MinValue.Date)
                    {
                        firstCmplDate = null;
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve compliance statistics", e);
            }

            return firstCmplDate;
        }

        public bool IsPatientTherapyInteractionComplete(int interactionID)
        {
            // Reads the ComplianceCompleted bit for the interaction within the inherited
            // CompanyID. The initial true is replaced on every successful call and a failure
            // throws, so it is never returned as a default.
            bool complianceCompleted = true;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetComplianceInteractionImportStatus"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    
                    cmd.AddOutParameter("@ComplianceCompleted", SqlDbType.Bit);
                    
                    DBEncore.ExecuteNonQuery(cmd);

                    complianceCompleted = Utility.GetSafeBoolean(cmd.GetParameterValue("ComplianceCompleted"));

                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not retrieve the import status flage for the interaciton, InteractionID: " + interactionID, e);
            }
            return complianceCompleted;
        }

        public void ReassignPatientDownloadCompliance(int toPatientId, int fromPatientId, int interactionId)
        {
            try
            {
                // The interaction is moved first. A failure here jumps straight to the outer
                // catch, so the event below is published only after the reassignment has
                // succeeded.
                ReassignInteraction(toPatientId, fromPatientId, interactionId);

                //Publish TherapyDataReceivedEvent
                try
                {
                    // The event carries the interaction's Key and the target patient's GUID.
                    // Publishing is best effort: any exception from these lookups or from the
                    // publisher is swallowed by the empty catch, so the reassignment is not
                    // reported as failed when only the event could not be sent.
                    var guidFromPatient = _ptdDataAccess.GetInteractionById(interactionId).Key;
                    var guidToPatient = _patientDataAccess.GetPatientGUIDByID(toPatientId);
                    var @event = new TherapyDataReceivedEvent(guidFromPatient, guidToPatient);
                    _publisher.Publish(@event);
                }
                catch
                { }
            }
            catch (Exception e)
            {
                // A failure from ReassignInteraction already arrives as a DataAccessException and
                // is wrapped again here. The database error therefore sits two levels down in
                // InnerException.
                throw new DataAccessException("Unable to Re-assign download interaction from patient " + fromPatientId + " to patient " + toPatientId, e);
            }
        }

        /// <summary>
        /// Re-assigns the interaction.
        /// </summary>
        /// <param name="toPatientId">To patient id.</param>
        /// <param name="fromPatientId">From patient id.</param>
        /// <param name="interactionId">The interaction id.</param>
        private void ReassignInteraction(int toPatientId, int fromPatientId, int interactionId)
        {
            // Runs only the reassignment procedure with the interaction, source and target patient
            // ids. The public method adds the event publishing around it.
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ReassignInteractionByPatientID"))
                {
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionId);
                    cmd.AddInParameter("@FromPatientID", SqlDbType.Int, fromPatientId);
                    cmd.AddInParameter("@ToPatientID", SqlDbType.Int, toPatientId);
                    
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not Reassign interaction from patient " + fromPatientId + " to the patient " + toPatientId, e);
            }
        }

        /// <summary>
        /// Resets all the suspect flags to false of all the therapy data belonging to the patient
        /// </summary>
        /// <param name="patientId">Id of the patient.</param>
        public void ResetSuspects(int patientId)
        {
            try
            {
                // Clears the suspect flags for every therapy record of the patient in one
                // procedure call; no row count is returned.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ResetSuspects"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not reset susupect flags to false for patient :" + patientId, e);
            }
        }

        /// <summary>
        /// Resets all the suspect flags to false of all the therapy data belonging to the patient
        /// </summary>
        /// <param name="patientId">Id of the patient.</param>
        /// <param name="startTime">start time.</param>
        /// <param name="endTime">end time.</param>
        public void ResetSuspectsByDateRange(int patientId, DateTime startTime, DateTime endTime)
        {
            try
            {
                // Both bounds are passed as full DateTime values, time included. The procedure
                // alone decides whether the end bound is inclusive.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ResetSuspectsByDateRange"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddInParameter("@StartDate", SqlDbType.DateTime, startTime);
                    cmd.AddInParameter("@EndDate", SqlDbType.DateTime, endTime);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                // The interpolated message records the patient and both bounds, so a failed reset
                // can be traced to the exact range requested.
                throw new DataAccessException($"Could not reset susupect flags to false for patient : {patientId} and Date Range: {startTime} to {endTime}", e);
            }
        }

        public bool IsCMSComplianceTestRequired(int patientId)
        {
            // Inverts the @Achieved output: a test is required exactly when compliance has not
            // been achieved. Example: Achieved = 1 returns false, and Achieved = 0 returns true.
            bool isCMSComplianceTestRequired = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("IsCMSComplianceAchieved"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddOutParameter("@Achieved", SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(cmd);
                    
                    // GetSafeBoolean converts the bit before the negation, so the inversion
                    // applies to the converted value.
                    isCMSComplianceTestRequired = !(Utility.GetSafeBoolean(cmd.GetParameterValue("Achieved")));
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not determine if CMS Compliance has been achieved for PatientID: " + patientId, e);
            }
            return isCMSComplianceTestRequired;
        }
        
        public bool IsOximetryDataAvailable(int patientId)
        {
            // Returns the @isOximetryAvailable bit unchanged after conversion. A failure throws,
            // so the initial false is not returned as an error marker.
            bool isOximetryDataAvailable= false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("IsOximetryDataAvailableForPatient"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddOutParameter("@isOximetryAvailable", SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(cmd);

                    isOximetryDataAvailable = Utility.GetSafeBoolean(cmd.GetParameterValue("isOximetryAvailable"));
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Could not determine if Oximetry Data is available for the patient achieved for PatientID: " + patientId, e);
            }
            return isOximetryDataAvailable;
        }
	}


}
