/*
 * Reads and writes a patient's summarized therapy data (sessions, days, per-day aggregates and
 * health stats) through stored procedures on DBEncore. Loading reads one result set of compressed,
 * serialized session and day blobs, restores each into the PSTD object cast to its V4 form, then
 * reads a second result set of download date ranges. Saving works the other way: sessions and days
 * are serialized, compressed and packed into DataTables sent as table-valued parameters, followed
 * by per-day aggregate rows and, when present, health stat rows. Suspect-data updates filter out
 * days and sessions the PSTD already marks as suspect, so only new ones are sent. Failures are
 * mostly caught and logged, leaving a false result or default out values; the two
 * last-day-of-usage queries log and rethrow instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Compression;
using Encore.DAL.Interface.PatientTherapyData;
using Encore.DAL.Serialization;
using Encore.DataContainers;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V4;
using Zentevik.Obtedex.TherapyDataContainers.Serialization;
using Zentevik.Obtedex.TherapySummarization.Main;

namespace Encore.DAL.SQLServer.PatientTherapyData
{
    using Exception = System.Exception;

    /// <summary>
    /// Data access for the <see cref="PatientSummarizedTherapyData"/> object
    /// </summary>
    public class PSTDDataAccess : DALBase, IPSTDDataAccess
    {
        #region Fetch

        /// <summary>
        /// Get a PSTD by a date range.
        /// </summary>
        /// <param name="patientID">Patient ID</param>
        /// <param name="begin">Begin date</param>
        /// <param name="end">End date</param>
        /// <param name="startOfDayHour">Start Of Day Hour</param>
        /// <param name="timeZoneOffset">time zone offset</param>
        /// <param name="pstd">Out PSTD object</param>
        /// <param name="downloadDateRanges">Out Download date ranges</param>
        /// <param name="includeSuspectDays">Whether includ the suspect days in the query result</param>
        /// <returns>Boolean value show caller the method successful or not</returns>
        public bool LoadByDateRange(int patientID, DateTime begin, DateTime end, int startOfDayHour, double timeZoneOffset, out PatientSummarizedTherapyData pstd, out IList<DownloadDateRange> downloadDateRanges, bool includeSuspectDays = false)
        {
            // Only the catch block clears this flag. A query that returns no rows, or rows that
            // fail to deserialize, still reports success.
            var retVal = true;
            // Both out values are assigned before the query runs, so a caller always gets non-null
            // containers, even when the query throws.
            pstd = new PatientSummarizedTherapyData();
            downloadDateRanges = new List<DownloadDateRange>();
            // session, day and tempData are declared once, outside the read loop. tempData's
            // fields are overwritten before each deserialize call, and session and day are passed
            // by ref.
            SummarizedSession session = null;
            SummarizedDay day = null;
            var tempData = new ImEncoreBinarySerialized();

            try
            {
                // The procedure returns two result sets in order: first the stored session and day
                // rows, then the download interactions. The second loop depends on this order.
                using (var command = DBEncore.CreateCommand("GetPSTDByTimespan"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // Both dates are sent as SqlDbType.Date, so only their date part reaches the
                    // procedure.
                    command.AddInParameter("@StartTime", SqlDbType.Date, begin);
                    command.AddInParameter("@EndTime", SqlDbType.Date, end);
                    // Sent as a TinyInt, so the hour must fit in one byte.
                    command.AddInParameter("@StartOfDayHour", SqlDbType.TinyInt, startOfDayHour);
                    command.AddInParameter("@TimeZoneOffset", SqlDbType.Real, timeZoneOffset);
                    command.AddInParameter("@ReturnSuspect", SqlDbType.Bit, includeSuspectDays);

                    using (var rdr = DBEncore.GetDataReader(command))
                    {
                        // The start-of-day offset is only used to build placeholder days for rows
                        // stored without data. For example, startOfDayHour 12 gives 12:00:00.
                        var startOfDayTimeSpan = TimeSpan.Zero;
                        // set the start of day override
                        startOfDayTimeSpan = TimeSpan.FromHours(startOfDayHour);
                        while (rdr.Read())
                        {
                            // SerializedType decides how a row is decoded. Rows that are neither
                            // SessionsSummarizedV4 nor DaysSummarizedV4 are skipped without
                            // logging.
                            var converted = (StoredTherapyDataTypes)Utility.GetSafeInt(rdr["SerializedType"]);
                            var compressionType = (CompressionTypes)Utility.GetSafeInt(rdr["CompressionTypeID"]);
                            byte[] data = null;
                            // Data can be NULL for day rows saved without blower time. In that
                            // case data stays null and is not decompressed.
                            if (rdr["Data"] != DBNull.Value)
                            {
                                data = (byte[])rdr["Data"];    
                            }
                            
                            // A NoCompression row ends the whole first loop, not just the current
                            // row. Rows after it are not read, but the method still goes on to the
                            // download ranges and returns true.
                            if (compressionType == CompressionTypes.NoCompression)
                            {
                                Log.LogError("Invalid compression type",
                                    MethodBase.GetCurrentMethod().DeclaringType);
                                break;
                            }
                            // Session rows stored as SessionsSummarizedV4 are deserialized as
                            // SerializedSessionSummarizationV5. Day rows stored as
                            // DaysSummarizedV4 are deserialized as SerializedDaySummarizationV8.
                            if (converted == StoredTherapyDataTypes.SessionsSummarizedV4)
                            {
                                tempData.SerializedData = Compression.Compression.Decompress(data, compressionType);
                                tempData.VersionedType = EncoreBinarySerializedTypes.SerializedSessionSummarizationV5;

                                // cast is a bit awkward, but the serializer has to serialize the object with its type. This object is stuffed into a collection later on
                                var status = EncoreBinarySerializer.DeSerializeSessionSummarization(tempData, ref session);
                                
                                // A session that fails to deserialize is dropped without logging,
                                // and the load still succeeds.
                                if (status == EncoreBinarySerializationStatus.Success)
                                {
                                    ((PatientSummarizedTherapyDataV4)pstd).AddSummarizedSession(session);
                                }
                            }
                            else if (converted == StoredTherapyDataTypes.DaysSummarizedV4)
                            {
                                // Fill_udtTherapyDayStorage_Table writes NULL data for days with
                                // no blower time. Such a day is rebuilt here as a placeholder with
                                // both durations set to -1, which the aggregate table later maps
                                // to 0.
                                if (rdr["Data"] == DBNull.Value)
                                {
                                    var dayStorageDate = rdr["DayStorageDate"].GetSafeDateTime();
                                    var dummyDay = new SummarizedDay(dayStorageDate, startOfDayTimeSpan, timeZoneOffset)
                                    {
                                        BlowerTimeDuration = -1,
                                        ConnectTimeDuration = -1
                                    };
                                    ((PatientSummarizedTherapyDataV4)pstd).AddSummarizedDay(dummyDay);
                                }
                                else
                                {
                                    // Each row is decompressed with its own CompressionTypeID, so
                                    // rows saved under different configured compression types can
                                    // be read together.
                                    tempData.SerializedData = Compression.Compression.Decompress(data, compressionType);
                                    tempData.VersionedType = EncoreBinarySerializedTypes.SerializedDaySummarizationV8; 
                                    var status = EncoreBinarySerializer.DeSerializeDaySummarization(tempData, ref day);
                                    if (status == EncoreBinarySerializationStatus.Success)
                                    {
                                        ((PatientSummarizedTherapyDataV4)pstd).AddSummarizedDay(day);
                                    }   
                                }
                            }
                        }

                        // Moves to the second result set. Any unread rows of the first set, for
                        // example after the NoCompression break, are skipped.
                        rdr.NextResult();
                        while (rdr.Read())
                        {
                            // Each interaction row becomes one range, bounded by its first and
                            // last session times.
                            var thisInteraction = new DownloadDateRange()
                            {
                                InteractionID = rdr["InteractionID"].GetSafeInt(),
                                StartDate = rdr["FirstSessionTime"].GetSafeDateTime(),
                                EndDate = rdr["LastSessionTime"].GetSafeDateTime()
                            };
                            downloadDateRanges.Add(thisInteraction);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Whatever was added to pstd and downloadDateRanges before the exception stays
                // there, so a false result can come with partial data.
                retVal = false;
                Log.LogError("GetPSTDByTimespan failed. Patient ID : " + patientID + " ,Begin Day : " + begin.ToString() + " , End Day : " + end.ToString(), e, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {
                // Disconnect runs on both success and failure, after the reader and command are
                // disposed.
                DBEncore.Disconnect();
            }
            return retVal;
        }

        #endregion  Fetch

        #region Save

        /// <summary>
        /// Save to IS
        /// </summary>
        /// <param name="patientId">patient id</param>
        /// <param name="pstd">PSTD object</param>
        /// <param name="healthStats">Health Stats</param>
        /// <returns>Save successful or not</returns>
        public bool Save(int patientId, PatientSummarizedTherapyData pstd, SortedList<DateTime, HealthStats> healthStats)
        {
            // The three or four steps run one after another, and each runs even if an earlier one
            // returned false. A false result can therefore mean that part of the data was already
            // written.
            var deviceResult = InsertDeviceSessions(patientId, ((PatientSummarizedTherapyDataV4)pstd).SummarizedSessions);
            var dayResult = InsertDayStorage(patientId, ((PatientSummarizedTherapyDataV4)pstd).SummarizedDays);
            var statsResult = true;
            // healthStats must not be null, since there is no try block here. An empty list skips
            // the insert and counts as success.
            if (healthStats.Count > 0)
            {
                statsResult = InsertHealthStats(patientId, healthStats);    
            }
            // Aggregates are computed from the same SummarizedDays that were just stored, one
            // aggregate row per day.
            var aggregateResult = UpdateAggregateData(patientId, ((PatientSummarizedTherapyDataV4)pstd).SummarizedDays);
            
            // Each result was already computed above, so the && order does not skip any database
            // work.
            return dayResult && deviceResult && statsResult && aggregateResult;
        }

        /// <summary>
        /// Save to IS
        /// </summary>
        /// <param name="patientId">patient id</param>
        /// <param name="pstd">PSTD object</param>
        /// <returns>Save successful or not</returns>
        public bool Save(int patientId, PatientSummarizedTherapyData pstd)
        {
            // Same sequence as the overload above, without the health stats step.
            var deviceResult = InsertDeviceSessions(patientId, ((PatientSummarizedTherapyDataV4)pstd).SummarizedSessions);
            var dayResult = InsertDayStorage(patientId, ((PatientSummarizedTherapyDataV4)pstd).SummarizedDays);
            var aggregateResult = UpdateAggregateData(patientId, ((PatientSummarizedTherapyDataV4)pstd).SummarizedDays);

            return dayResult && deviceResult && aggregateResult;
        }

        #endregion Save

        #region Delete

        /// <summary>
        /// Delete PSTD by patient id.
        /// </summary>
        /// <param name="patientId"> Patient Id </param>
        public void DeletePSTDByPatient(int patientId)
        {
            // Errors are logged and swallowed. The method returns normally either way, so the
            // caller cannot tell whether the delete ran.
            try
            {
                using (var command = DBEncore.CreateCommand("DeletePSTDByPatient"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (Exception e)
            {
                Log.LogError("Unable to Delete PSTD By Patient. The patient id is : " + patientId, e, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        /// <summary>
        /// Delete Aggregate Data by patient id.
        /// </summary>
        /// <param name="patientId"> Patient Id </param>
        public void DeleteAggregateDastaByPatient(int patientId)
        {
            // Same pattern as DeletePSTDByPatient: any failure is logged and then ignored.
            try
            {
                using (var command = DBEncore.CreateCommand("DeleteAggregateDataByPatient"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (Exception e)
            {
                Log.LogError("Unable to Delete Aggregate Data By Patient. The patient id is : " + patientId, e, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        #endregion  Delete


        /// <summary>
        /// Update download
        /// </summary>
        /// <param name="interactionId">Interaction Id</param>
        /// <param name="patientId">Patient Id</param>
        /// <param name="lastUnitModeID">UnitMode ID</param>
        /// <returns>flag</returns>
        public bool UpdateDownload(int interactionId, int patientId, short? lastUnitModeID)
        {
            // patientId is only used in the error message. The procedure receives just the
            // interaction ID and the last unit mode.
            var retVal = true;
            try
            {
                using (var command = DBEncore.CreateCommand("UpdateDownload"))
                {
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionId);
                    // A null unit mode is sent as an explicit DBNull, so the parameter is always
                    // present.
                    if (lastUnitModeID == null)
                    {
                        command.AddInParameter("@LastUnitModeID", SqlDbType.SmallInt, DBNull.Value);
                    }
                    else
                    {
                        command.AddInParameter("@LastUnitModeID", SqlDbType.SmallInt, lastUnitModeID);
                    }
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (Exception e)
            {
                Log.LogError("Unable to Update Download table. The interaction ID is :  " + interactionId + ", The patient ID is : " + patientId, e, MethodBase.GetCurrentMethod().DeclaringType);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Update suspect. For current therapy info only.
        /// </summary>
        /// <param name="interactionID">Interaction ID for current therapy info.</param>
        /// <param name="patientID">Patient ID</param>
        /// <param name="companyID">Company ID.</param>
        /// <param name="suspectData">Suspect Data</param>
        /// <param name="pstd">PSTD object. Used to update Suspect days.</param>
        /// <returns>Update Successful or not</returns>
        public bool UpdateSuspectData(int? interactionID, int patientID, int companyID, SuspectTherapyData suspectData, PatientSummarizedTherapyData pstd)
        {
            // When all three suspect lists are null or empty, the method returns true without
            // opening a command.
            if ((suspectData.SuspectDays == null || suspectData.SuspectDays.Count == 0) &&
                (suspectData.SuspectDownloads == null || suspectData.SuspectDownloads.Count == 0) &&
                (suspectData.SuspectSessions == null || suspectData.SuspectSessions.Count == 0))
            {
                return true;
            }

            try
            {
                // The current interaction is added to the suspect downloads only when that list
                // already has entries, and only once, so no duplicate ID is sent. This changes the
                // caller's list. A null list counts as empty.
                if (interactionID != null && suspectData.SuspectDownloads?.Count > 0)
                {
                    if (!suspectData.SuspectDownloads.Contains(interactionID.Value))
                        suspectData.SuspectDownloads.Add(interactionID.Value);
                }

                using (var command = DBEncore.CreateCommand("UpdateSuspectData"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    // Null lists are replaced with empty ones, so each table-valued parameter is
                    // still sent, with zero rows.
                    var downloadTable = Utility.GetTableFromIDS(suspectData.SuspectDownloads ?? new List<int>(), "udtGenIDs", "ID");
                    command.AddInParameter("@SuspectDownloads", "dbo.GenIDs", downloadTable);

                    // Days already marked suspect in the PSTD are filtered out. For example,
                    // suspect days Jan 1 and Jan 2, with Jan 1 already suspect in SummarizedDays,
                    // send only Jan 2.
                    var daysTable = GetTable_udtGetDates(suspectData.SuspectDays ?? new List<DateTime>(), ((PatientSummarizedTherapyDataV4)pstd).SummarizedDays);
                    command.AddInParameter("@SuspectDays", "dbo.udtGenDates", daysTable);

                    // Sessions are filtered the same way, but a match needs both start and end
                    // time equal and the stored session marked suspect.
                    var sessionTable = GetTable_udtSessionDates(suspectData.SuspectSessions ?? new List<SessionInfo>(), ((PatientSummarizedTherapyDataV4)pstd).SummarizedSessions);
                    command.AddInParameter("@SuspectSessions", "dbo.udtSessionDates", sessionTable);

                    DBEncore.ExecuteNonQuery(command);
                }

                // true means the procedure ran without throwing. Any exception, including an
                // invalid PSTD cast, is logged and returns false.
                return true;
            }
            catch (Exception e)
            {
                Log.LogError("Unable to update Suspect Data.   The interaction ID is :  " + interactionID + ", The patient ID is : " + patientID, e,
                    MethodBase.GetCurrentMethod().DeclaringType);
                return false;
            }
        }

        #region Private Method

        /// <summary>
        /// Get table of suspect days.
        /// </summary>
        /// <param name="dates">Suspect days</param>
        /// <param name="summarizedDays">Summarized days.</param>
        /// <returns>Table of suspect days.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static DataTable GetTable_udtGetDates(IList<DateTime> dates, SortedList<DateTime, SummarizedDay> summarizedDays)
        {
            // Builds a single-column table of dates. Each date is checked with a linear scan of
            // summarizedDays, so the cost grows with dates times days.
            var retVal = new DataTable("udtGetDates");
            retVal.Columns.Add("GenDate", typeof(DateTime));

            foreach (var date in dates)
            {
                var tempDate = date;
                
                // Some records have already been saved, so only add the new ones.
                if (summarizedDays.Values.FirstOrDefault(d => d.Day == tempDate && d.Suspect) == null)
                {
                    var newRow = retVal.NewRow();
                    newRow["GenDate"] = date;
                    retVal.Rows.Add(newRow);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get table of suspect days.
        /// </summary>
        /// <param name="sessions">Suspect days</param>
        /// <param name="summarizedSessions">Summarized days.</param>
        /// <returns>Table of suspect days.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static DataTable GetTable_udtSessionDates(IList<SessionInfo> sessions, SortedList<DateTime, SummarizedSession> summarizedSessions)
        {
            // Returns a two-column table with one row for each session not already stored as
            // suspect. An empty input gives an empty table, not null.
            var retVal = new DataTable("udtSessionDates");

            retVal.Columns.Add("StartDate", typeof(DateTime));
            retVal.Columns.Add("EndDate", typeof(DateTime));

            foreach (var info in sessions)
            {
                // Some records have already been saved, so only add the new ones.
                if (summarizedSessions.Values.FirstOrDefault(s => s.Information.StartTime == info.StartTime && s.Information.EndTime == info.EndTime && s.Suspect) == null)
                {
                    var newRow = retVal.NewRow();
                    newRow["StartDate"] = info.StartTime;
                    newRow["EndDate"] = info.EndTime;
                    retVal.Rows.Add(newRow);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Takes the SortedList of SummarizedSessions, serializes them, compresses them, and then inserts the rows in the dbo.DeviceSessions table.
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="sessions"></param>
        /// <returns></returns>
        private bool InsertDeviceSessions(int patientId, SortedList<DateTime, SummarizedSession> sessions)
        {
            // tempData is passed by ref to the serializer, and each session's bytes are read from
            // it right after the call.
            ImEncoreBinarySerialized tempData = null;
            var retVal = true;

            try
            {
                using (var dt = new DataTable("udtDeviceSessions"))
                {
                    dt.Columns.Add("CompanyID", typeof(int));
                    dt.Columns.Add("PatientID", typeof(int));
                    dt.Columns.Add("StartTime", typeof(DateTime));
                    dt.Columns.Add("EndTime", typeof(DateTime));
                    dt.Columns.Add("AppSessionID", typeof(long));
                    dt.Columns.Add("TherapySessionSummaryData", typeof(byte[]));
                    dt.Columns.Add("CompressionTypeID", typeof(int));
                    dt.Columns.Add("Suspect", typeof(bool));

                    // The company ID is looked up once and written into every row.
                    int companyId = 0;
                    using (TherapyDeviceDataAccess ddac = new TherapyDeviceDataAccess())
                    {
                        companyId = ddac.GetCompanyIDWithPatientId(patientId);
                    }

                    // The compression type comes from configuration, with DeflateCompressed as the
                    // default. It is stored per row in CompressionTypeID, so LoadByDateRange can
                    // decompress rows written under any setting.
                    var compType = (CompressionTypes)Encore.Utilities.Config.GetInt("SummarizedSessionCompressionType", (int)CompressionTypes.DeflateCompressed);
                    
                    foreach (var session in sessions.Values)
                    {
                        // A serialization failure returns false at once. Sessions already sent in
                        // earlier iterations stay in the database.
                        var status = EncoreBinarySerializer.Serialize(session, ref tempData);
                        if (status != EncoreBinarySerializationStatus.Success)
                        {
                            return false;
                        }

                        // Row values must line up with the columns of the dbo.udtDeviceSessions
                        // table type in name and order.
                        var row = dt.NewRow();
                        row["CompanyID"] = companyId;
                        row["PatientID"] = patientId;
                        row["StartTime"] = session.Information.StartTime;
                        row["EndTime"] = session.Information.EndTime;
                        row["AppSessionID"] = session.Information.SessionID;
                        row["TherapySessionSummaryData"] = Compression.Compression.Compress(tempData.SerializedData, compType);
                        row["CompressionTypeID"] = (int)compType;
                        row["Suspect"] = session.Suspect;
                        dt.Rows.Add(row);

                        using (var cmd = DBEncore.CreateCommand("InsertDeviceSessions"))
                        {
                            cmd.AddInParameter("@DeviceSessions", "dbo.udtDeviceSessions", dt);
                            DBEncore.ExecuteNonQuery(cmd);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Log.LogError("Unable to insert device sessions. The Patient ID is :  " + patientId + ", The patient ID is : " + patientId, e,
                    MethodBase.GetCurrentMethod().DeclaringType);
                return false;
            }
            return retVal;
        }

        /// <summary>
        /// Inserts the dbo.TherapyDayStorage records into the database
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        private bool InsertDayStorage(int patientId, SortedList<DateTime, SummarizedDay> days)
        {
            var retVal = true;

            try
            {
                // Days use their own configuration key, separate from sessions, with the same
                // DeflateCompressed default.
                var compType = (CompressionTypes)Encore.Utilities.Config.GetInt("SummarizedDayCompressionType", (int)CompressionTypes.DeflateCompressed);
                var dt = Fill_udtTherapyDayStorage_Table(patientId, days, compType);
                // null means at least one day failed to serialize. In that case no day rows are
                // sent at all.
                if (dt == null)
                {
                    return false;
                }

                // All day rows go to the procedure in a single table-valued parameter.
                using (var cmd = DBEncore.CreateCommand("InsertTherapyDayStorage"))
                {
                    cmd.AddInParameter("@TherapyDayStorage", "dbo.udtTherapyDayStorage", dt);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                retVal = false;
                Log.LogError("Could not insert day storage for patientId: " + patientId, e, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return retVal;
        }

        /// <summary>
        /// Given parameters it fills <see cref="DataTable"/> with serialized, compressed days
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable Fill_udtTherapyDayStorage_Table(int patientID, SortedList<DateTime, SummarizedDay> days, CompressionTypes compType)
        {
            // Every day is serialized into this shared container, even days whose bytes are later
            // replaced with NULL.
            ImEncoreBinarySerialized tempImEDData = null;
            var columnType = typeof(int);
            var dataTable = new DataTable("udtTherapyDayStorage");
            dataTable.Columns.Add("PatientID", columnType);
            dataTable.Columns.Add("DayStorageDate", typeof(DateTime));
            dataTable.Columns.Add("TherapyDayStorageData", typeof(byte[]));
            dataTable.Columns.Add("CompressionTypeID", columnType);
            dataTable.Columns.Add("Suspect", typeof(bool));

            foreach (var day in days.Values)
            {
                // One failed day aborts the whole table and returns null, which InsertDayStorage
                // turns into false.
                var status = EncoreBinarySerializer.Serialize(day, ref tempImEDData);
                if (status != EncoreBinarySerializationStatus.Success)
                {
                    return null;
                }

                SummarizedTherapyDataMerger.GetAggregateDataForDay(day);

                var newRow = dataTable.NewRow();
                newRow["PatientID"] = patientID;
                newRow["DayStorageDate"] = day.Day;

                // Days without blower time are stored without data.
                if (day.BlowerTimeDuration <= 0)
                {
                    newRow["TherapyDayStorageData"] = DBNull.Value;
                    // CompressionTypeID is set to SuspectData, not NoCompression. LoadByDateRange
                    // stops reading at a NoCompression row, but rebuilds a NULL-data row as a
                    // placeholder day.
                    newRow["CompressionTypeID"] = (int)CompressionTypes.SuspectData;
                }
                else
                {
                    // Only days with positive blower time store compressed bytes, and the
                    // configured type is recorded alongside them.
                    newRow["TherapyDayStorageData"] = Compression.Compression.Compress(tempImEDData.SerializedData, compType);
                    newRow["CompressionTypeID"] = (int)compType;
                }
                // Suspect is copied from the day itself, whichever branch was taken above.
                newRow["Suspect"] = day.Suspect;
                dataTable.Rows.Add(newRow);
            }

            return dataTable;
        }

        /// <summary>
        /// Calls the code to take the days and calculate the aggregates, then stores them in the database using a table valued parameter
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        public bool UpdateAggregateData(int patientId, SortedList<DateTime, SummarizedDay> days)
        {
            var retVal = true;
            try
            {
                // The fill step never returns null, so an empty days list sends an empty table to
                // the procedure.
                var dt = Fill_udtTherapyAggregates_Table(patientId, days);
                using (var cmd = DBEncore.CreateCommand("InsertTherapyDayAggregate"))
                {
                    cmd.AddInParameter("@TherapyAggregates", "dbo.udtTherapyAggregates", dt);
                    DBEncore.ExecuteNonQuery(cmd);                    
                }
            }
            catch (Exception e)
            {
                retVal = false;
                Log.LogError("Could not insert day storage for PatientID: " + patientId, e, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return retVal;
        }

        /// <summary>
        /// Fills the table of type dbo.udtTherapyAggregates prior to executing a stored procedure
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable Fill_udtTherapyAggregates_Table(int patientID, SortedList<DateTime, SummarizedDay> days)
        {
            // Column order and types must match the dbo.udtTherapyAggregates table type: usage is
            // an int, and the measures are floats.
            var intConverter = typeof(Int32);
            var floatConverter = typeof(float);
            var retVal = new DataTable("udtTherapyAggregates");
            retVal.Columns.Add("PatientID", intConverter);
            retVal.Columns.Add("DayStorageDate", typeof(DateTime));
            retVal.Columns.Add("Usage", intConverter);
            retVal.Columns.Add("AHI", floatConverter);
            retVal.Columns.Add("LargeLeakMinutes", floatConverter);
            retVal.Columns.Add("ClearAirwayApnea", floatConverter);
            retVal.Columns.Add("PeriodicBreathingMinutes", floatConverter);
            retVal.Columns.Add("BlowerTimeDuration", floatConverter);
            retVal.Columns.Add("AverageLeak", floatConverter);
            retVal.Columns.Add("AverageCPAP", floatConverter);
            retVal.Columns.Add("AverageEPAP", floatConverter);
            retVal.Columns.Add("AverageIPAP", floatConverter);
            retVal.Columns.Add("NinetyPctCPAP", floatConverter);
            retVal.Columns.Add("NinetyPctEPAP", floatConverter);
            retVal.Columns.Add("NinetyPctIPAP", floatConverter);
            retVal.Columns.Add("AutoCPAPPeakAverage", floatConverter);
            retVal.Columns.Add("Suspect", typeof(bool));

            foreach (var sd in days.Values)
            {
                // Aggregates are recomputed from each day's own data here. They are not read back
                // from storage.
                var data = SummarizedTherapyDataMerger.GetAggregateDataForDay(sd);
                var nr = retVal.NewRow();
                nr["PatientID"] = patientID;
                nr["DayStorageDate"] = sd.Day;
                
                // Make usage 0 if it is the session doesn't have a valid length.
                nr["Usage"] = sd.ConnectTimeDuration == -1 ? 0 : sd.ConnectTimeDuration;
                // Math.Round rounds half to even by default. 4.26 becomes 4.3, while 4.25 becomes
                // 4.2.
                nr["AHI"] = Math.Round(data.AHI, 1);
                nr["LargeLeakMinutes"] = data.LargeLeakSeconds;
                nr["ClearAirwayApnea"] = data.ClearAirwayApnea;
                nr["PeriodicBreathingMinutes"] = data.PeriodicBreathingSeconds;
                
                // Make blower time 0 if it is the session doesn't have a valid length. 
                nr["BlowerTimeDuration"] = sd.BlowerTimeDuration == -1 ? 0 : sd.BlowerTimeDuration; 
                nr["AverageLeak"] = data.AverageLeak;
                nr["AverageCPAP"] = data.AverageCPAP;
                nr["AverageEPAP"] = data.AverageEPAP;
                nr["AverageIPAP"] = data.AverageIPAP;
                nr["NinetyPctCPAP"] = data.NinetyPctCPAP;
                nr["NinetyPctEPAP"] = data.NinetyPctEPAP;
                nr["NinetyPctIPAP"] = data.NinetyPctIPAP;
                nr["AutoCPAPPeakAverage"] = data.AutoCPAPPeakAverage;
                // Suspect here comes from the computed aggregate data, while the day storage table
                // takes it from the day itself.
                nr["Suspect"] = data.Suspect;
                retVal.Rows.Add(nr);
            }

            return retVal;
        }
        #endregion Private Method

        /// <summary>
        /// Get Health Stats By Date Range
        /// </summary>
        /// <param name="patientID">Patient Id</param>
        /// <param name="startDate">Start Date</param>
        /// <param name="endDate">End Date</param>
        /// <param name="missingStatDays">Missed days hash set</param>
        /// <returns>Health stat list</returns>
        public SortedList<DateTime,HealthStats> GetHealthStatsForDateRange(int patientID, DateTime startDate, DateTime endDate, out HashSet<DateTime> missingStatDays)
        {
            // Results are keyed by each stats object's own date, so they come back in date order.
            var stats = new SortedList<DateTime, HealthStats>();
            // If we end up deleting the health stats, then we should recalculate for the patient
            missingStatDays = new HashSet<DateTime>();
            // One versioned container is reused for every row, with version, type and bytes
            // overwritten before each call.
            var temp = new ImEncoreVersioned();
            HealthStats newStats = null;
            try
            {
                using (var cmd = DBEncore.CreateCommand("GetPatientHealthStats"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddInParameter("@StartDate", SqlDbType.Date, startDate);
                    cmd.AddInParameter("@EndDate", SqlDbType.Date, endDate);

                    using (var rdr = DBEncore.GetDataReader(cmd))
                    {
                        while (rdr.Read())
                        {
                            // A row with NULL TherapyStats marks a stored day with no saved stats.
                            // Its date goes into missingStatDays instead of the result.
                            if (rdr["TherapyStats"].GetType() != typeof(DBNull))
                            {
                                temp.Version = Utility.GetSafeInt(rdr["Version"]);
                                temp.VersionedType = (StoredTherapyDataTypes) Utility.GetSafeInt(rdr["SerializedTypeID"]); 
                                temp.SerializedData = (byte[])rdr["TherapyStats"];
                                // Stats that fail to deserialize are skipped. Their date is not
                                // added to missingStatDays either.
                                var status = EncoreTypeSerializer.DeSerializeHealthStats(temp, ref newStats);
                                if (status == EncoreSerializationStatus.Success)
                                {
                                    // SortedList.Add throws on a duplicate date. That exception is
                                    // caught below, so only the rows read before it are returned.
                                    stats.Add(((HealthStatsV3) newStats).Date, newStats);
                                }
                            }
                            else
                            {
                                // If the therapy stats is NULL, it means we saved a day, but the stats did not get saved
                                var thisDateTime = Utility.GetSafeDateTime(rdr["DayStorageDate"]);
                                // Each missing date is recorded once, even if the result set
                                // repeats it.
                                if (!missingStatDays.Contains(thisDateTime))
                                    missingStatDays.Add(thisDateTime);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown. The caller gets whatever stats and missing
                // days were collected before the failure.
                Log.LogError("GetHealthStatsForDownload failed. Patient ID : " + patientID + " ,Begin Day : " + startDate + " , End Day : " + endDate, e, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return stats;
        }

        /// <summary>
        /// Create a DataTable and stuff in rows from the healthStats SortedList.
        /// </summary>
        /// <param name="patientID">Supplies a PatientId.</param>
        /// <param name="healthStats">Supplies a SortedList of HealthStats.</param>
        /// <returns>Whether
        /// or not the serialization was successful</returns>
        public bool InsertHealthStats(int patientID, SortedList<DateTime, HealthStats> healthStats)
        {
            // Builds one row per date and sends them all in a single call. Only an exception makes
            // the result false.
            var retVal = true;
            try
            {
                using (var dt = new DataTable("udtTherapyDayStatData"))
                {
                    dt.Columns.Add("PatientID", typeof(int));
                    dt.Columns.Add("DayStorageDate", typeof(DateTime));
                    dt.Columns.Add("StatsSerializedType", typeof(int));
                    dt.Columns.Add("StatsVersion", typeof(int));
                    dt.Columns.Add("TherapyDayStatsData", typeof(Byte[]));
                    dt.Columns.Add("Usage", typeof(int));
                    
                    // serialize each SortedList entry into a row
                    foreach (var healthStatDate in healthStats.Keys)
                    {
                        var dr = dt.NewRow();
                        // Each day gets a fresh container, so no serialized bytes carry over from
                        // the previous entry.
                        var temp = new ImEncoreBinarySerialized();

                        // serialize the therapystats for this day
                        EncoreBinarySerializer.Serialize(healthStats[healthStatDate], ref temp);

                        // fill the datarow for the usage table UDT
                        dr["PatientID"] = patientID;
                        // Keys are read in the SortedList's ascending date order, and each key is
                        // used to look up its stats object.
                        dr["DayStorageDate"] = healthStatDate;
                        dr["StatsVersion"] = healthStats[healthStatDate].Version;
                        dr["StatsSerializedType"] = (int)temp.VersionedType;
                        dr["TherapyDayStatsData"] = temp.SerializedData;
                        // Usage comes from the GreaterThanOrEqualFourHours statistic cast to int.
                        // Every entry must be a HealthStatsV3, or the cast throws and the whole
                        // insert fails.
                        dr["Usage"] = (int)((HealthStatsV3)healthStats[healthStatDate]).Stats[HealthNotificationStatistics.GreaterThanOrEqualFourHours];
                        dt.Rows.Add(dr);
                    }

                    // Because there were three versions of health stats, if the first lump of sessions in a day didn't
                    // yield anything, I don't want to try and save an empty recordset - better to do so after I have all the data
                    if (dt.Rows.Count > 0)
                    {
                        using (var cmd = DBEncore.CreateCommand("InsertTherapyDayStats"))
                        {
                            cmd.AddInParameter("@TherapyDayStats", "dbo.udtTherapyDayStatData", dt);
                            DBEncore.ExecuteNonQuery(cmd);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("Unable to Insert Health Stats.", e, MethodBase.GetCurrentMethod().DeclaringType);
                retVal = false;
            }
            return retVal;
        }
        
        /// <summary>
        /// Fetch a set of dates for which we should ue the download dates plus additional as the begin and end dates
        /// of the PSTD object
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="downloadStart"></param>
        /// <param name="downloadEnd"></param>
        /// <param name="additionalDays"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="dlOutOfRange">Flag denotating that the dlstart and dlend values range falls outside the patients usage</param>
        public void GetTherapyDayEndPoints(int patientID, DateTime downloadStart, DateTime downloadEnd, int additionalDays, out DateTime startDate, out DateTime endDate, out bool dlOutOfRange)
        {
            // If the query fails, these defaults stay: both dates are DateTime.MinValue, and
            // dlOutOfRange is true.
            startDate = DateTime.MinValue;
            endDate = DateTime.MinValue;
            dlOutOfRange = true;

            try
            {
                using (var command = DBEncore.CreateCommand("GetTherapyDayEndPoints"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@DLStartTime", SqlDbType.DateTime, downloadStart);
                    command.AddInParameter("@DLEndTime", SqlDbType.DateTime, downloadEnd);
                    command.AddInParameter("@AdditionalDays", SqlDbType.Int, additionalDays);
                    // The procedure returns its results only through these three output
                    // parameters. Their values are read after execution, by name without the '@'.
                    command.AddOutParameter("@StartDate", SqlDbType.DateTime);
                    command.AddOutParameter("@EndDate", SqlDbType.DateTime);
                    command.AddOutParameter("@DLOutOfRange", SqlDbType.Bit);

                    DBEncore.ExecuteNonQuery(command);

                    startDate = ((object)command.GetParameterValue("StartDate")).GetSafeDateTime();
                    endDate = ((object)command.GetParameterValue("EndDate")).GetSafeDateTime();
                    dlOutOfRange = ((object)command.GetParameterValue("DLOutOfRange")).GetSafeBoolean();
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed. The caller sees the defaults set at the top,
                // including dlOutOfRange true.
                Log.LogError("Unable to Get Therapy Day End Points. The patient id is : " + patientID, e, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        /// <summary>
        /// Get the last day of usage for patient. If nothing was returned, then return DateTime.MinValue;
        /// </summary>
        /// <param name="patientID">patient id</param>
        /// <returns>Date time</returns>
        public DateTime GetLastDayOfUsage(int patientID)
        {
            try
            {
                using (var command = DBEncore.CreateCommand("GetLastTherapyDayByPatient"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // Returns the scalar converted to a DateTime. The nullable overload below uses
                    // the same procedure when an empty result must stay distinguishable.
                    return DBEncore.ExecuteScalar(command).GetSafeDateTime();
                }
            }
            catch (Exception e)
            {
                Log.LogError("Unable to Get Last Day Of Usage. The patient id is : " + patientID, e, MethodBase.GetCurrentMethod().DeclaringType);
                // Unlike most methods in this class, failures are rethrown after logging, so
                // callers must handle the exception.
                throw;
            }
        }

        /// <summary>
        /// Get the last day of usage for patient
        /// </summary>
        /// <param name="patientID">Patient ID</param>
        /// <returns>Date time</returns>
        public DateTime? GetLastDayOfUsageNullable(int patientID)
        {
            try
            {
                using (var command = DBEncore.CreateCommand("GetLastTherapyDayByPatient"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // Same query as GetLastDayOfUsage, but the scalar is converted to a nullable
                    // DateTime.
                    return DBEncore.ExecuteScalar(command).GetSafeNullableDateTime();
                }
            }
            catch (Exception e)
            {
                Log.LogError("Unable to Get Last Day Of Usage. The patient id is : " + patientID, e, MethodBase.GetCurrentMethod().DeclaringType);
                // This also rethrows after logging, like GetLastDayOfUsage.
                throw;
            }
        }


    }
}
