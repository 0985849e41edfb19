/*
 * Stores and reads therapy-device records in SQL Server through named stored procedures. Each
 * public method builds one command with typed input and output parameters on the DBEncore helper,
 * which the class gets from its DALBase base together with Username and CompanyID. Results come
 * back as output parameters, a data reader, a DataTable or a scalar, and are converted field by
 * field through the Utility.GetSafe helpers into data containers. The two download inserts chain
 * their steps: the EDI path first writes a download row through InsertDownload, which calls the
 * transport and data-source mappers; both paths then save the raw therapy data with PTDDataAccess
 * and, only if that succeeded, the summarized data with PSTDDataAccess. Many methods wrap failures
 * in DataAccessException, while a number of others log the error through Log.LogError and return a
 * fallback result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Encore.DAL.SQLServer.PatientTherapyData;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Zentevik.Obtedex.TherapyDataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging;
using Zentevik.Obtedex.TherapyDataContainers.Exception;
using Zentevik.Obtedex.TherapyDataContainers.PerformanceCheck;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V4;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V6;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// This is the data access class for therapy data objects
    /// </summary>
    public class TherapyDeviceDataAccess : DALBase, ITherapyDeviceDataAccess
    {
        /// <summary>
        /// Initializes a new instance of the TherapyDeviceDataAccess class.
        /// </summary>
        public TherapyDeviceDataAccess()
            : base()
        {
        }

        /// <summary>
        /// Retrieves the associated boolean flags for a device code from a patient's therapy equipment
        /// </summary>
        /// <param name="deviceCode">The device code</param>
        /// <param name="patientID">The patient id</param>
        /// <returns>List of key value pairs that describe the boolean flag and associated value for a device code and for the patien</returns>
        public IDictionary<string, bool> GetDeviceCapableFlagsForPatient(string deviceCode, int patientID)
        {
            // On success the result always holds the same five keys, one per output parameter
            // below. Some key names differ from the parameter names, so a caller must use the
            // dictionary keys and not the procedure's parameter names.
            IDictionary<string, bool> capabilities = new Dictionary<string, bool>();

            try
            {
                // The procedure answers only through the five bit output parameters declared
                // below. ExecuteNonQuery is therefore enough, and no result set is read.
                using (var sqlCommand = DBEncore.CreateCommand("GetPatientDeviceCapabilites"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    sqlCommand.AddOutParameter("@AutoBiLevelTrialCapable", SqlDbType.Bit);
                    sqlCommand.AddOutParameter("@BiLevelTrialCapable", SqlDbType.Bit);
                    sqlCommand.AddOutParameter("@AutoTrialCapable", SqlDbType.Bit);
                    sqlCommand.AddOutParameter("@CPAPCheckCapable", SqlDbType.Bit);
                    sqlCommand.AddOutParameter("@GPAPCapable", SqlDbType.Bit);
                    // Output parameter values are read after execution has completed. Reading them
                    // before this call would not return the procedure's answer.
                    DBEncore.ExecuteNonQuery(sqlCommand);

                    // Each flag passes through Utility.GetSafeBoolean before it is stored. Add
                    // through the KeyValuePair overload throws on a repeated key, but the five
                    // keys used here are distinct.
                    capabilities.Add(new KeyValuePair<string, bool>("AutoBiLevelTrial", Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@AutoBiLevelTrialCapable"))));
                    capabilities.Add(new KeyValuePair<string, bool>("BiLevelTrial", Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@BiLevelTrialCapable"))));
                    capabilities.Add(new KeyValuePair<string, bool>("AutoTrial", Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@AutoTrialCapable"))));
                    // This is where the renaming happens: @CPAPCheckCapable is exposed as
                    // "AutoCheck", and on the next line @GPAPCapable becomes "EZStart".
                    // InsertDeviceStatus writes the same five capability flags under their
                    // parameter names.
                    capabilities.Add(new KeyValuePair<string, bool>("AutoCheck", Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@CPAPCheckCapable"))));
                    capabilities.Add(new KeyValuePair<string, bool>("EZStart", Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@GPAPCapable"))));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one thrown inside the conversions above, is rethrown as
                // DataAccessException carrying both inputs. Because the dictionary is local and
                // the method throws, a caller never receives a partly filled result.
                throw new DataAccessException(string.Format("Error getting device capable flags for deviceCode: {0}, and patientID {1}", deviceCode, patientID), ex);
            }

            return capabilities;
        }

        /// <summary>
        /// Gets the patient device firmware from the company devices data table by device model and serial number
        /// </summary>
        /// <param name="deviceCode">The device code</param>
        /// <param name="patientID">The patient id</param>
        /// <returns>returns device firmware version</returns>
        public string GetPatientDeviceFirmware(string deviceCode, int patientID)
        {
            // Left unassigned here. The return below still compiles because every path either
            // assigns the value inside the using block or throws from the catch.
            string firmwareVersion;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetPatientDeviceFirmware"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    // The company filter comes from the inherited CompanyID and not from an
                    // argument. The same patient and device code can therefore give a different
                    // answer under a different company context.
                    sqlCommand.AddInParameter("@ComapnyID", SqlDbType.Int, CompanyID);

                    sqlCommand.AddOutParameter("@FirmwareVersion", SqlDbType.NVarChar);
                    DBEncore.ExecuteNonQuery(sqlCommand);

                    // The firmware version comes back only as an NVarChar output parameter and is
                    // converted with Utility.GetSafeString.
                    firmwareVersion = Utility.GetSafeString(sqlCommand.GetParameterValue("@FirmwareVersion"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(string.Format("Could not retrieve Patient's device firmware for patient {0}, and devicecode {1}", patientID, deviceCode), ex);
            }

            return firmwareVersion;
        }


        /// <summary>
        /// Retrieves Interaction Info
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="startDate">Start date to use to search within</param>
        /// <param name="endDate">End date to use to search within</param>
        /// <returns>List of interaction search results</returns>
        public List<InteractionsSearchResult> GetTherapyDataInteractionsByPatient(int patientID, DateTime? startDate, DateTime? endDate)
        {
            // Rows are appended in the order the reader returns them. An empty list comes back
            // when the procedure yields no rows.
            List<InteractionsSearchResult> results = new List<InteractionsSearchResult>();
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetTherapyDataInteractionsByPatient"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // A null start or end date is sent as DBNull. The cast to object is needed so
                    // the ?? operator can combine a DateTime? with DBNull.Value; the result is
                    // then a boxed date or DBNull.
                    sqlCommand.AddInParameter("@StartTime", SqlDbType.DateTime, startDate ?? (object)DBNull.Value);
                    sqlCommand.AddInParameter("@EndTime", SqlDbType.DateTime, endDate ?? (object)DBNull.Value);
                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (reader.Read())
                        {
                            var interaction = new InteractionsSearchResult();
                            // Only the interaction ID and its time are copied. The InteractionTime
                            // column is stored in DateCreated.
                            interaction.InteractionID = Utility.GetSafeInt(reader["InteractionID"]);
                            interaction.DateCreated = Utility.GetSafeDateTime(reader["InteractionTime"]);
                            results.Add(interaction);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetTherapyDataInteractionsByPatient: Could not retrieve interactions", ex);
            }
            finally
            {
                // Disconnect runs after the reader has been disposed, on success and on failure
                // alike. The connection is therefore released even while the DataAccessException
                // above is propagating.
                DBEncore.Disconnect();
            }

            return results;
        }

        /// <summary>
        /// Create a set of records (downloadheader, download, session, pressure and flow info) for a ptd download
        /// </summary>
        /// <param name="companyID">Company Id</param>
        /// <param name="dl">Download info object, contains all data.</param>
        /// <param name="pstd">PSTD data type</param>
        /// <param name="rawTherapyData">The raw smart card image. Used for performing daily smart card download duplicate checks</param>
        /// <param name="dataType">The type of the data that was encoded to create the raw therapy data</param>
        /// <param name="healthStats">Contains HealthStats from "Super Compliance" enabled devices. If this is null no Health Stats were obtained from the device.</param>
        /// <returns>True if download was successful, else false</returns>
        public bool InsertTherapyDeviceData(int companyID, DownloadInfo dl, PatientSummarizedTherapyData pstd, byte[] rawTherapyData, StoredTherapyDataTypes dataType, SortedList<DateTime, HealthStats> healthStats)
        {
            // success starts true and is cleared only when a save step reports failure or an
            // exception occurs. The finally block below reads it to decide whether to reset the
            // interaction ID.
            bool success = true;
            // The device data supplies the date range checked next and, on the client path, the
            // sessions whose last entry gives the app session ID and the unit mode.
            PatientTherapyDeviceData ptd = dl.PTD;

            // validate download info
            if (dl.PatientId > 0 && ptd.StartRange != DateTime.MinValue && ptd.EndRange != DateTime.MinValue)
            {
                // Nothing is written unless the patient ID is positive and both ends of the PTD
                // date range were set. DateTime.MinValue stands for an unset end.
                try
                {
                    // Starts at -1. It is replaced either by the ID already on the DownloadInfo or
                    // by the out value of the client-path Save.
                    int interactionID = -1;

                    // 1. Insert downloadheader, downloadinfo and session into Download table(s) for later retrieval
                    bool downloadSuccess;
                    // pstdSuccess stays false when the raw save fails, because the summarized save
                    // is then skipped. The combined check below treats that case as a failure too.
                    bool pstdSuccess = false;
                    // Each helper is disposed at the end of its own using block before the next
                    // one is created. The raw save therefore finishes completely before the
                    // summarized save begins.
                    using (PatientTherapyData.PTDDataAccess ptdDal = new PatientTherapyData.PTDDataAccess())
                    {
                        // A positive InteractionId means the interaction already exists, so the
                        // raw data is saved against it directly. Otherwise the long Save overload
                        // creates the interaction from the GUID, the dates and the creator
                        // supplied in DownloadInfo.
                        if (dl.InteractionId > 0)
                        {
                            // for when the rdas server does the download and data access
                            interactionID = dl.InteractionId;
                            // This overload takes only the existing interaction ID, the device
                            // data, the raw image and the type of encoding used to produce it.
                            downloadSuccess = ptdDal.Save(dl.InteractionId, ptd, rawTherapyData, dataType);
                        }
                        else
                        {
                            // for when RAC pc does the download and then calls data access
                            // CreateDownloadHeader.aspx used to get interaction guid
                            uint maxAppSessionId = ptd.Sessions[ptd.Sessions.Count - 1].SessionID;
                            // The app session ID above and this unit mode both come from the last
                            // entry of ptd.Sessions. An empty list makes the index -1 throw, and
                            // the catch below turns that into DataAccessException. The mode is
                            // mapped with TherapyModeUtilities.MapTherapyModes and narrowed to
                            // short.
                            var lastUnitModeId = Convert.ToInt16(TherapyModeUtilities.MapTherapyModes(ptd.Sessions[ptd.Sessions.Count - 1].TherapyMode));
                            // The creator is passed as a new Person that carries only the GUID
                            // from DownloadInfo, and the user name comes from the inherited
                            // Username. The new interaction ID comes back through out
                            // interactionID and is then copied onto dl.
                            downloadSuccess = ptdDal.Save(companyID, dl.InteractionGuid, dl.PatientId, dl.InteractionDate, dl.LastUpdateTime, this.Username, new Person() { GUID = dl.CreatedByGuid }, ptd, out interactionID, rawTherapyData, dataType, maxAppSessionId, lastUnitModeId);

                            // update DownloadInfo object with interaction guid
                            dl.InteractionId = interactionID;
                        }
                    }
                    // 2. Insert info into pstd tables
                    using (PatientTherapyData.PSTDDataAccess pstddal = new PatientTherapyData.PSTDDataAccess())
                    {
                        // The summarized data is saved only after the raw download save succeeded.
                        // A failed raw save therefore never leads this call to write summarized
                        // rows.
                        if (downloadSuccess)
                        {
                            // The summarized save is keyed by patient ID, not by interaction ID.
                            // It also receives the health statistics, which are null when none
                            // were obtained from the device.
                            pstdSuccess = pstddal.Save(dl.PatientId, pstd, healthStats);
                        }
                    }

                    // check for insert successes and modify insert success bool
                    if (pstdSuccess == false || downloadSuccess == false)
                    {
                        // If either save returns false, the whole insert reports false, and the
                        // finally block then clears dl.InteractionId.
                        success = false;
                    }
                }
                catch (System.Exception ex)
                {
                    // Cleared before throwing because the finally block runs after this throw. The
                    // interaction ID is therefore reset on exceptions as well.
                    success = false;
                    string patientID = null;
                    if (dl == null)
                    {
                        patientID = "unknown";
                    }
                    else
                    {
                        patientID = dl.PatientId.ToString();
                    }
                    // The original exception is kept as the inner exception, and the company and
                    // patient IDs go into the message.
                    throw new DataAccessException("Could not insert Therapy Device Data, CompanyID: " + companyID.ToString() + " patientId: " + patientID, ex);
                }
                finally
                {
                    // set InteractionID to 0 if download failed
                    if (success == false)
                    {
                        // Zero tells the caller that no interaction was stored. On the client path
                        // this also overwrites an ID that the Save call above may have assigned
                        // before a later step failed.
                        dl.InteractionId = 0;
                    }
                }
            }
            return success;
        }

        public bool InsertEDITherapyDeviceData(int companyID, DownloadInfo dl, PatientSummarizedTherapyData pstd, out bool insertTimeOut, byte[] rawTherapyData, StoredTherapyDataTypes dataType, SortedList<DateTime, HealthStats> healthStats)
        {
            // Unlike InsertTherapyDeviceData, this method requires an existing interaction,
            // meaning an InteractionId above zero, and returns false when validation fails.
            bool success = true;
            // The out flag is assigned first because an out parameter must be set before any
            // return. The early return false inside the try relies on it already being false.
            insertTimeOut = false;
            PatientTherapyDeviceData ptd = dl.PTD;

            // validate download info
            if (dl.PatientId > 0 && ptd.StartRange != DateTime.MinValue && ptd.EndRange != DateTime.MinValue && dl.InteractionId > 0)
            {
                try
                {
                    // The latest app session ID is read from the last entry of the summarized
                    // sessions. This requires pstd to be a PatientSummarizedTherapyDataV4 whose
                    // session Information is a SessionInfoV6. Any other type throws
                    // InvalidCastException, and an empty session list makes the index -1 throw;
                    // both end as DataAccessException below because neither is a SqlException.
                    uint latestAppSessionId = ((SessionInfoV6)((SummarizedSessionV4)((PatientSummarizedTherapyDataV4)pstd).SummarizedSessions.Values[((PatientSummarizedTherapyDataV4)pstd).SummarizedSessions.Values.Count - 1]).Information).SessionID;
                    // The last session's therapy mode is mapped the same way as in
                    // InsertTherapyDeviceData, narrowed to short, and later cast to UnitModes for
                    // InsertDownload.
                    var lastUnitModeId = Convert.ToInt16(TherapyModeUtilities.MapTherapyModes(((SessionInfoV6)((SummarizedSessionV4)((PatientSummarizedTherapyDataV4)pstd).SummarizedSessions.Values[((PatientSummarizedTherapyDataV4)pstd).SummarizedSessions.Values.Count - 1]).Information).TherapyMode));
                    // The download row is written before the raw and summarized data, using the
                    // PTD date range, the existing interaction ID and the inherited Username.
                    // InsertDownload maps the device's data source and transport, so an unmapped
                    // value throws here and nothing further is saved.
                    InsertDownload(companyID, ptd.StartRange, ptd.EndRange, ptd, dl.InteractionId, this.Username, latestAppSessionId, (UnitModes)lastUnitModeId);

                    // 1. Insert downloadheader, downloadinfo and session into Download table(s) for later retrieval
                    bool pstdSuccess = false;

                    bool downloadSuccess;
                    using (PatientTherapyData.PTDDataAccess ptdDal = new PatientTherapyData.PTDDataAccess())
                    {
                        // The raw save uses dl.PTD directly, which is the same object already held
                        // in ptd.
                        downloadSuccess = ptdDal.Save(dl.InteractionId, dl.PTD, rawTherapyData, dataType);
                    }

                    // 2. Insert info into pstd tables
                    using (PatientTherapyData.PSTDDataAccess pstddal = new PatientTherapyData.PSTDDataAccess())
                    {
                        // As in the other insert, the summarized save is attempted only after the
                        // raw save succeeded.
                        if (downloadSuccess)
                        {
                            pstdSuccess = pstddal.Save(dl.PatientId, pstd, healthStats);
                        }
                    }

                    // check for insert successes and modify insert success bool
                    if (pstdSuccess == false || downloadSuccess == false)
                    {
                        // Returns directly instead of going through success. insertTimeOut stays
                        // false here, so the caller can tell an ordinary save failure apart from a
                        // timeout.
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    string patientID = null;
                    if (dl == null)
                    {
                        patientID = "unknown";
                    }
                    else
                    {
                        patientID = dl.PatientId.ToString();
                    }

                    // Peel apart Exception to look for SqlException - used to detect insert timeouts.
                    SqlException sqlException = null;
                    // The exact-type test matches a SqlException thrown directly; otherwise the
                    // InnerException chain is walked and the first SqlException found is kept. For
                    // example, InsertDownload wraps a SqlException in a DataAccessException; that
                    // wrapper is caught here, and the loop finds the SqlException one level down.
                    if (ex.GetType() == typeof(SqlException))
                    {
                        sqlException = (SqlException)ex;
                    }
                    else
                    {
                        System.Exception innerException = ex.InnerException;
                        // The loop stops at the first SqlException, or when the chain runs out, in
                        // which case sqlException stays null.
                        while (innerException != null)
                        {
                            if (innerException.GetType() == typeof(SqlException))
                            {
                                sqlException = (SqlException)innerException;
                                break;
                            }
                            innerException = innerException.InnerException;
                        }
                    }

                    // In SqlClient, error number -2 is a command timeout. Only that case is
                    // absorbed: the out flag is set, a warning is logged and the method returns
                    // false. Every other exception, whether it comes from SQL or not, is rethrown
                    // as DataAccessException.
                    if (sqlException != null && sqlException.Number == -2)
                    {
                        insertTimeOut = true;
                        Log.LogWarn("EDI compliance insert timed out for CompanyID: " + companyID.ToString() + ", patientId: " + patientID, MethodBase.GetCurrentMethod().DeclaringType);
                        success = false;
                    }
                    else
                    {
                        throw new DataAccessException("Could not insert EDI Therapy Device Data, CompanyID: " + companyID.ToString() + ", patientId: " + patientID, ex);
                    }
                }
            }
            else
            {
                // Failed validation, including a missing interaction ID, returns false without
                // touching the database.
                success = false;
            }
            return success;
        }

        // for dl_ethernet
        public int GetCompanyIDWithDeviceSerialNumber(string serialNumber)
        {
            // The company ID comes back through a SmallInt output parameter looked up by modem
            // serial number. Any failure throws, so the starting -1 is replaced on every path that
            // returns.
            int companyID = -1;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetCompanyIDForRDAS"))
                {
                    sqlCommand.AddInParameter("@ModemSerial", SqlDbType.NVarChar, serialNumber);
                    sqlCommand.AddOutParameter("@CompanyID", SqlDbType.SmallInt);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                    companyID = Utility.GetSafeInt(sqlCommand.GetParameterValue("@CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve Company ID by Device Serial Number. The Device Serial number is : " + serialNumber, ex);
            }
            return companyID;
        }

        // for dl_ethernet
        public int GetCompanyIDWithPatientId(int patientId)
        {
            // Same output-parameter pattern as the serial-number lookup, but keyed by patient ID
            // through a different procedure.
            int companyID = -1;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetCompanyIDByPatient"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    sqlCommand.AddOutParameter("@CompanyID", SqlDbType.SmallInt);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                    companyID = Utility.GetSafeInt(sqlCommand.GetParameterValue("@CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve CompanyID by Patient ID. The Patient ID is : " + patientId, ex);
            }
            return companyID;
        }

        // We want to be quite explicit for these two. These are a javart download specific implementations
        public uint GetLatestPatientAppSessionIdBySerial(System.Guid patientGuid, string deviceSerialNumber)
        {
            // An empty GUID is rejected before any database work. This DataAccessException is
            // thrown outside the try, so it carries no inner exception.
            if (patientGuid == System.Guid.Empty)
            {
                throw new DataAccessException("Patient Guid is empty or null. Can't get latest app session id. We need a valid Guid to retrieve this information");
            }

            uint latestAppSessionID = 0;
            try
            {
                // Both overloads call the same procedure but supply different first parameters:
                // this one passes the patient GUID, the other passes the patient ID.
                using (var sqlCommand = DBEncore.CreateCommand("GetLatestAppSessionByDSN"))
                {
                    sqlCommand.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, patientGuid);
                    sqlCommand.AddInParameter("@DeviceSerialNumber", SqlDbType.NVarChar, deviceSerialNumber);
                    // The ID comes back as a BigInt output parameter and is narrowed to uint by
                    // Utility.GetSafeUint. The starting 0 is replaced on success, and a failure
                    // throws instead.
                    sqlCommand.AddOutParameter("@LatestAppSessionID", SqlDbType.BigInt);

                    DBEncore.ExecuteNonQuery(sqlCommand);

                    latestAppSessionID = Utility.GetSafeUint(sqlCommand.GetParameterValue("@LatestAppSessionID"));
                }
            }
            catch (System.Exception ex)
            {
                string errorMessage = string.Empty;
                errorMessage = "Unable to retrieve the latest app session id for the patient. Patient Guid :  " + patientGuid.ToString() + " Device Serial Number : " + deviceSerialNumber;
                throw new DataAccessException(errorMessage, ex);
            }
            return latestAppSessionID;
        }

        // We want to be quite explicit for these two. These are a DDTK specific implementations
        public uint GetLatestPatientAppSessionIdBySerial(int patientID, string deviceSerialNumber)
        {
            // Zero and negative IDs are rejected before any database call, with no inner
            // exception.
            if (patientID <= 0)
            {
                throw new DataAccessException("Patient ID is invalid. Can't get latest app session id. We need a valid patient ID to retrieve this information.");
            }

            uint latestAppSessionID = 0;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetLatestAppSessionByDSN"))
                {
                    // Same procedure as the GUID overload, given @PatientID in place of
                    // @PatientGUID.
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddInParameter("@DeviceSerialNumber", SqlDbType.NVarChar, deviceSerialNumber);
                    sqlCommand.AddOutParameter("@LatestAppSessionID", SqlDbType.BigInt);

                    DBEncore.ExecuteNonQuery(sqlCommand);

                    latestAppSessionID = Utility.GetSafeUint(sqlCommand.GetParameterValue("@LatestAppSessionID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve the latest app session id for the patient. Patient ID :  " + patientID + " Device Serial Number : " + deviceSerialNumber, ex);
            }
            return latestAppSessionID;
        }

        public int GetCompanyIDWithInteractionId(int interactionId)
        {
            // The company ID is looked up by interaction with the same SmallInt output-parameter
            // pattern as the other company lookups. Failures are rethrown.
            int companyID = -1;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetCompanyIDByInteraction"))
                {
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionId);
                    sqlCommand.AddOutParameter("@CompanyID", SqlDbType.SmallInt);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                    companyID = Utility.GetSafeInt(sqlCommand.GetParameterValue("@CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to get company id by interaction id. Interaction ID is : " + interactionId, ex);
            }
            return companyID;
        }

        /// <summary>
        /// Insert a record of a smart card that could not be parsed due to a corrupt file, or multiple APP sessions
        /// </summary>
        /// <param name="patientID">ID of the patient performing the download</param>
        /// <param name="interactionID">Interaction ID of the download</param>
        /// <param name="deviceModelNumber">Device model number</param>
        /// <param name="deviceSerialNumber">Device serial number</param>
        /// <param name="smartCardImage">The complete, raw smart card image</param>
        /// <param name="discardedRawBadChecksumCount">Number of sessions discarded from the smart card due to corruption from bad checksums</param>
        /// <param name="discardedRawDuplicateTimeStampCount">Number of sessions discarded from the smart card due to Duplicate TimeStamps</param>
        /// <param name="profileSessionsCount">Number of profile sessions discarded from the smart card</param>
        /// <param name="trendSessionsCount">Number of trend sessions discarded from the smart card</param>
        /// <param name="goodTherapySessionsCount">Number of therapy sessions that were not discarded from the smart card, but were not uploaded due to the parsing process (e.g. Multiple App Sessions)</param>
        /// <param name="discardedTherapySessionsCount">Number of failed sessions (profile, trend, therapy) that were discarded</param>
        /// <param name="failureReason">The reason why the smart card could not be parsed</param>
        /// <returns>Indicates whether the operation was successful or not</returns>
        public bool InsertSmartCardDownloadStatistics(int interactionID, int patientID, string deviceModelNumber, string deviceSerialNumber, byte[] smartCardImage, int discardedRawBadChecksumCount, int discardedRawDuplicateTimeStampCount, int profileSessionsCount, int trendSessionsCount, int goodTherapySessionsCount, int discardedTherapySessionsCount, InvalidSmartcardFormatException.SmartCardDownloadFailureReasons failureReason)
        {
            // Any exception is logged and swallowed, so callers learn of a failure only through
            // the false result.
            bool success = false;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertInvalidSmartCard"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // An interaction ID of zero or less is stored as DBNull, so a record can still
                    // be written without an interaction.
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionID <= 0 ? (object)DBNull.Value : interactionID);
                    // The failure-reason enum is narrowed to byte to fit the TinyInt column. The
                    // int counts below are sent as SmallInt parameters, so each must lie between
                    // -32768 and 32767.
                    sqlCommand.AddInParameter("@SmartCardDownloadProblemID", SqlDbType.TinyInt, (byte)failureReason);
                    sqlCommand.AddInParameter("@UnitModel", SqlDbType.VarChar, deviceModelNumber);
                    sqlCommand.AddInParameter("@UnitSerial", SqlDbType.VarChar, deviceSerialNumber);
                    sqlCommand.AddInParameter("@BadChecksumSessionCount", SqlDbType.SmallInt, discardedRawBadChecksumCount);
                    sqlCommand.AddInParameter("@DuplicateTimestampSessionCount", SqlDbType.SmallInt, discardedRawDuplicateTimeStampCount);
                    sqlCommand.AddInParameter("@ProfileSessionCount", SqlDbType.SmallInt, profileSessionsCount);
                    sqlCommand.AddInParameter("@TrendSessionCount", SqlDbType.SmallInt, trendSessionsCount);
                    sqlCommand.AddInParameter("@GoodTherapySessionCount", SqlDbType.SmallInt, goodTherapySessionsCount);
                    sqlCommand.AddInParameter("@DiscardedTherapySessionCount", SqlDbType.SmallInt, discardedTherapySessionsCount);
                    // The full raw image goes into a VarBinary parameter. GetInvalidSmartCardsByID
                    // reads it back, while the company list leaves it out.
                    sqlCommand.AddInParameter("@SmartCardImage", SqlDbType.VarBinary, smartCardImage);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                }
                // success becomes true only after ExecuteNonQuery has returned and the command has
                // been disposed.
                success = true;
            }
            catch (System.Exception ex)
            {
                Log.LogError("Unable to Insert InvalidSmart Card ", ex, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return success;
        }

        /// <summary>
        /// Retrieves a List of Invalid Sma rtCards. If companyID is null then it will retrieve smart cards for all companies
        /// </summary>
        /// <param name="companyID">Company ID. If this is Null, then it will get download stats for all companies</param>
        /// <param name="startDate">Start date to use to search within</param>
        /// <param name="endDate">End date to use to search within</param>
        /// <returns>List of SmartCardDownloadStatistics</returns>
        public IList<SmartCardDownloadStatistics> GetInvalidSmartCardsByCompany(int? companyID, DateTime? startDate, DateTime? endDate)
        {
            // Each row maps to one SmartCardDownloadStatistics object. An empty list means no row
            // matched the filters.
            IList<SmartCardDownloadStatistics> smartCardDownloadStatisticsList = new List<SmartCardDownloadStatistics>();
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetInvalidSmartCardsByCompany"))
                {
                    // A null company ID is sent as DBNull. The object cast lets the conditional
                    // mix DBNull with int?; the dates are handled the same way on the next lines.
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID == null ? (object)DBNull.Value : companyID);
                    sqlCommand.AddInParameter("@StartDate", SqlDbType.DateTime, startDate ?? (object)DBNull.Value);
                    sqlCommand.AddInParameter("@EndDate", SqlDbType.DateTime, endDate ?? (object)DBNull.Value);
                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (reader.Read())
                        {
                            var sc = new SmartCardDownloadStatistics();
                            sc.PatientID = Utility.GetSafeInt(reader["PatientID"]);
                            sc.InvalidSmartCardID = Utility.GetSafeInt(reader["InvalidSmartCardID"]);
                            // The stored problem ID is cast straight back to the failure-reason
                            // enum, the reverse of the byte cast in
                            // InsertSmartCardDownloadStatistics. An ID with no matching enum
                            // member still casts without error.
                            sc.FailureReason = (InvalidSmartcardFormatException.SmartCardDownloadFailureReasons)Utility.GetSafeInt(reader["SmartCardDownloadProblemID"]);
                            sc.InteractionID = Utility.GetSafeInt(reader["InteractionID"]);
                            sc.DeviceModelNumber = Utility.GetSafeString(reader["UnitModel"]);
                            sc.DeviceSerialNumber = Utility.GetSafeString(reader["UnitSerial"]);
                            sc.DateCreated = Utility.GetSafeDateTime(reader["DateCreated"]);
                            // Session counts are read as shorts, matching the SmallInt parameters
                            // used on insert.
                            sc.DiscardedRawBadChecksumCount = Utility.GetSafeShort(reader["BadChecksumSessionCount"]);
                            sc.DiscardedRawDuplicateTimeStampCount = Utility.GetSafeShort(reader["DuplicateTimestampSessionCount"]);
                            sc.ProfileSessionsCount = Utility.GetSafeShort(reader["ProfileSessionCount"]);
                            sc.TrendSessionsCount = Utility.GetSafeShort(reader["TrendSessionCount"]);
                            sc.GoodTherapySessionsCount = Utility.GetSafeShort(reader["GoodTherapySessionCount"]);
                            sc.DiscardedTherapySessionsCount = Utility.GetSafeShort(reader["DiscardedTherapySessionCount"]);
                            sc.SmartCardImage = null; // We don't want the entire BLOB here.
                            smartCardDownloadStatisticsList.Add(sc);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetInvalidSmartCardsByCompany: Could not retrieve smart card download stats", ex);
            }
            finally
            {
                // As in the other reader-based methods here, Disconnect runs whether the read
                // succeeded or threw.
                DBEncore.Disconnect();
            }
            return smartCardDownloadStatisticsList;
        }

        /// <summary>
        /// Retrieves an Invalid Smart Card by Smart Card ID
        /// </summary>
        /// <param name="InvalidSmartCardID">Invalid Smart Card ID</param>
        /// <returns>SmartCardDownloadStatistics object</returns>
        public SmartCardDownloadStatistics GetInvalidSmartCardsByID(int InvalidSmartCardID)
        {
            // Null is returned when no row matches. If the procedure yields more than one row,
            // only the first is read.
            SmartCardDownloadStatistics sc = null;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetInvalidSmartCardByID"))
                {
                    sqlCommand.AddInParameter("@InvalidSmartCardID", SqlDbType.Int, InvalidSmartCardID);
                    // The result is loaded into a DataTable, so every column, including the image,
                    // is available after the command has completed.
                    using (var ds = DBEncore.GetDataTable(sqlCommand))
                    {
                        if (ds.Rows.Count > 0)
                        {
                            var row = ds.Rows[0];
                            sc = new SmartCardDownloadStatistics();
                            sc.PatientID = Utility.GetSafeInt(row["PatientID"]);
                            sc.InvalidSmartCardID = Utility.GetSafeInt(row["InvalidSmartCardID"]);
                            sc.FailureReason = (InvalidSmartcardFormatException.SmartCardDownloadFailureReasons)Utility.GetSafeInt(row["SmartCardDownloadProblemID"]);
                            sc.InteractionID = Utility.GetSafeInt(row["InteractionID"]);
                            sc.DeviceModelNumber = Utility.GetSafeString(row["UnitModel"]);
                            sc.DeviceSerialNumber = Utility.GetSafeString(row["UnitSerial"]);
                            sc.DateCreated = Utility.GetSafeDateTime(row["DateCreated"]);
                            sc.DiscardedRawBadChecksumCount = Utility.GetSafeShort(row["BadChecksumSessionCount"]);
                            sc.DiscardedRawDuplicateTimeStampCount = Utility.GetSafeShort(row["DuplicateTimestampSessionCount"]);
                            sc.ProfileSessionsCount = Utility.GetSafeShort(row["ProfileSessionCount"]);
                            sc.TrendSessionsCount = Utility.GetSafeShort(row["TrendSessionCount"]);
                            sc.GoodTherapySessionsCount = Utility.GetSafeShort(row["GoodTherapySessionCount"]);
                            sc.DiscardedTherapySessionsCount = Utility.GetSafeShort(row["DiscardedTherapySessionCount"]);
                            // The image is cast directly to byte[]. A DBNull image column throws
                            // InvalidCastException, which the catch wraps in DataAccessException.
                            sc.SmartCardImage = (byte[])row["SmartCardImage"];
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetInvalidSmartCardsByID: Could not retrieve smart card download stats", ex);
            }
            return sc;
        }

        /// <summary>
        /// Insert an Invalid UDF Download into the system.
        /// </summary>
        /// <param name="patientID">PatientID for patient performing download</param>
        /// <param name="interactionID">InteractionID of the download</param>
        /// <param name="deviceModelNumber">Model Number of the device being downloaded</param>
        /// <param name="deviceSerialNumber">Serial number of the device being downloaded</param>
        /// <param name="deviceFirmwareVersion">Firmware version of the device being downloaded</param>
        /// <param name="udfDownloadImage">The complete list of raw UDF packets</param>
        /// <param name="failureReason">Failure Reason of the UDF Download</param>
        /// <param name="udfSessionCount">Total number of sessions attempted during the UDF Download</param>
        /// <param name="invalidUDFDownloadID">Output parameter - the record created</param>
        /// <returns>Indication of whether or not the operation succeeded.</returns>
        public bool InsertInvalidUDFDownload(int patientID,
                                             int interactionID,
                                             string deviceModelNumber,
                                             string deviceSerialNumber,
                                             string deviceFirmwareVersion,
                                             byte[] udfDownloadImage,
                                             UDFDownloadFailureReasons failureReason,
                                             int udfSessionCount,
                                             out int invalidUDFDownloadID,
                                             string modemEncoreID = null)
        {
            // When the insert fails, success stays false and the out ID stays -1, because the
            // exception is only logged.
            bool success = false;
            invalidUDFDownloadID = -1;
            // A non-empty modemEncoreID selects a second procedure that also takes @EncoreID. A
            // null or empty value keeps the base procedure and omits that parameter, so both
            // choices depend on the same test and the parameter list fits the chosen procedure.
            string storedProc = "InsertInvalidUDFDownload";
            if (!String.IsNullOrEmpty(modemEncoreID))
            {
                storedProc = "InsertInvalidUDFDownloadWithEcoreID";
            }

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand(storedProc))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // As with smart cards, a non-positive interaction ID is stored as DBNull.
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionID <= 0 ? (object)DBNull.Value : interactionID);
                    sqlCommand.AddInParameter("@UnitSerial", SqlDbType.VarChar, deviceSerialNumber);
                    sqlCommand.AddInParameter("@UnitModel", SqlDbType.VarChar, deviceModelNumber);
                    sqlCommand.AddInParameter("@DeviceFirmwareVersion", SqlDbType.VarChar, deviceFirmwareVersion);
                    sqlCommand.AddInParameter("@UDFDownloadImage", SqlDbType.VarBinary, udfDownloadImage);
                    sqlCommand.AddInParameter("@TotalSessionCount", SqlDbType.Int, udfSessionCount);
                    sqlCommand.AddInParameter("@UDFDownloadFailureReasonID", SqlDbType.TinyInt, (byte)failureReason);
                    if (!String.IsNullOrEmpty(modemEncoreID))
                    {
                        // The Encore ID is sent as fixed-length Char.
                        sqlCommand.AddInParameter("@EncoreID", SqlDbType.Char, modemEncoreID);
                    }
                    // The new record's ID comes back through a four-byte Int output parameter and
                    // is copied to invalidUDFDownloadID. That is the ID that
                    // InsertInvalidUDFReason and the by-ID getters take.
                    sqlCommand.AddOutParameter("@InvalidUDFDownloadID", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(sqlCommand);

                    invalidUDFDownloadID = Utility.GetSafeInt(sqlCommand.GetParameterValue("@InvalidUDFDownloadID"));
                }

                success = true;
            }
            catch (System.Exception ex)
            {
                Log.LogError("Unable to Insert Invalid UDFDownload", ex, MethodBase.GetCurrentMethod().DeclaringType);
            }

            return success;
        }

        /// <summary>
        /// Insert UDF Packet error with parser reason.
        /// </summary>
        /// <param name="invalidUDFDownloadID">Invalid UDF Download for which the reason applies.</param>
        /// <param name="udfError"></param>
        /// <returns></returns>
        public bool InsertInvalidUDFReason(int invalidUDFDownloadID, UDFParserErrorType udfError)
        {
            // One call records one parser error against an existing invalid UDF download, so
            // several errors need several calls. Failures are logged and give false.
            bool success = false;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertInvalidUDFPacket"))
                {
                    sqlCommand.AddInParameter("@InvalidUDFDownloadID", SqlDbType.Int, invalidUDFDownloadID);
                    // The error enum is narrowed to byte for the TinyInt column, and
                    // GetInvalidUDFDownloadErrorsByID casts it back.
                    sqlCommand.AddInParameter("@UDFPacketFailureReasonID", SqlDbType.TinyInt, (byte)udfError);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                }
                success = true;
            }
            catch (System.Exception ex)
            {
                Log.LogError("Unable to insert invalid UDF packet", ex, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return success;
        }

        /// <summary>
        /// Get Invalid UDF Downloads for Common company provided.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="startDate">Start date to use to search within</param>
        /// <param name="endDate">End date to use to search within</param>
        /// <returns></returns>
        public IList<DataContainers.InvalidUDFDownload> GetInvalidUDFDownloadsByCompany(int? companyID, DateTime? startDate, DateTime? endDate)
        {
            // Works like GetInvalidSmartCardsByCompany: null filters are sent as DBNull, and the
            // raw image is left out of each list entry.
            IList<DataContainers.InvalidUDFDownload> invalidUDFDownloads = new List<DataContainers.InvalidUDFDownload>();

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetInvalidUDFDownloadsByCompany"))
                {
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID == null ? (object)DBNull.Value : companyID);
                    sqlCommand.AddInParameter("@StartDate", SqlDbType.DateTime, startDate ?? (object)DBNull.Value);
                    sqlCommand.AddInParameter("@EndDate", SqlDbType.DateTime, endDate ?? (object)DBNull.Value);

                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (reader.Read())
                        {
                            var invalidUDFDownload = new DataContainers.InvalidUDFDownload();

                            invalidUDFDownload.PatientID = Utility.GetSafeInt(reader["PatientID"]);
                            invalidUDFDownload.InteractionID = Utility.GetSafeInt(reader["InteractionID"]);
                            invalidUDFDownload.DeviceSerialNumber = Utility.GetSafeString(reader["UnitSerial"]);
                            invalidUDFDownload.DeviceModelNumber = Utility.GetSafeString(reader["UnitModel"]);
                            invalidUDFDownload.DeviceFirmwareVersion = Utility.GetSafeString(reader["DeviceFirmwareVersion"]);
                            invalidUDFDownload.DateCreated = Utility.GetSafeDateTime(reader["DateCreated"]);
                            // Reason IDs are cast back to UDFDownloadFailureReasons without a
                            // range check, since an enum cast accepts any int.
                            invalidUDFDownload.FailureReason = (UDFDownloadFailureReasons)Utility.GetSafeInt(reader["UDFDownloadFailureReasonID"]);
                            invalidUDFDownload.UDFSessionCount = Utility.GetSafeInt(reader["TotalSessionCount"]);
                            invalidUDFDownload.InvalidUDFDownloadID = Utility.GetSafeInt(reader["InvalidUDFDownloadID"]);

                            // Don't return the download image in this case
                            invalidUDFDownload.UDFDownloadImage = null;

                            invalidUDFDownloads.Add(invalidUDFDownload);
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetInvalidUDFDownloadsByCompany: Could not retrieve invalid UDF downloads", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return invalidUDFDownloads;

        }

        /// <summary>
        /// Return Invalid UDF Download by ID
        /// </summary>
        /// <param name="InvalidUDFDownloadID">Invalid UDF Download ID</param>
        /// <returns>DataContainers.InvalidUDFDownload object</returns>
        public DataContainers.InvalidUDFDownload GetInvalidUDFDownloadByID(int InvalidUDFDownloadID)
        {
            // Returns null when no row matches; otherwise it returns the first row, including the
            // raw UDF image.
            DataContainers.InvalidUDFDownload invalidUDF = null;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetInvalidUDFDownloadByID"))
                {
                    sqlCommand.AddInParameter("@InvalidUDFDownloadID", SqlDbType.Int, InvalidUDFDownloadID);
                    using (var ds = DBEncore.GetDataTable(sqlCommand))
                    {
                        if (ds.Rows.Count > 0)
                        {
                            var row = ds.Rows[0];

                            invalidUDF = new DataContainers.InvalidUDFDownload();

                            invalidUDF.PatientID = Utility.GetSafeInt(row["PatientID"]);
                            invalidUDF.InteractionID = Utility.GetSafeInt(row["InteractionID"]);
                            invalidUDF.DeviceSerialNumber = Utility.GetSafeString(row["UnitSerial"]);
                            invalidUDF.DeviceModelNumber = Utility.GetSafeString(row["UnitModel"]);
                            invalidUDF.DeviceFirmwareVersion = Utility.GetSafeString(row["DeviceFirmwareVersion"]);
                            invalidUDF.DateCreated = Utility.GetSafeDateTime(row["DateCreated"]);
                            invalidUDF.FailureReason = (UDFDownloadFailureReasons)Utility.GetSafeInt(row["UDFDownloadFailureReasonID"]);
                            invalidUDF.UDFSessionCount = Utility.GetSafeInt(row["TotalSessionCount"]);
                            invalidUDF.InvalidUDFDownloadID = Utility.GetSafeInt(row["InvalidUDFDownloadID"]);
                            // This is a direct byte[] cast, so a DBNull image throws and ends as
                            // DataAccessException.
                            invalidUDF.UDFDownloadImage = (byte[])row["UDFDownloadImage"];
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetInvalidUDFDownloadByID: Could not retrieve invalid UDF download", ex);
            }
            return invalidUDF;
        }

        /// <summary>
        /// Return Invalid UDF Download Errors by ID.
        /// </summary>
        /// <param name="InvalidUDFDownloadID">Invalid UDF Download ID</param>
        /// <returns>Collection of UDFParserErrorType values (An empty collection indicates there were no Invalid UDF download errors in the system for the provided Invalid UDF Download Id)</returns>
        public IList<UDFParserErrorType> GetInvalidUDFDownloadErrorsByID(int InvalidUDFDownloadID)
        {
            // One entry is added per stored packet failure, in reader order. An empty list means
            // none were recorded for that download.
            IList<UDFParserErrorType> invalidErrorList = new List<UDFParserErrorType>();
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetInvalidUDFPacketFailuresByFailureDownloadID"))
                {
                    sqlCommand.AddInParameter("@InvalidUDFDownloadID", SqlDbType.Int, InvalidUDFDownloadID);

                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (reader.Read())
                        {
                            // Each reason ID is cast back to UDFParserErrorType, the reverse of
                            // the byte cast in InsertInvalidUDFReason.
                            invalidErrorList.Add((UDFParserErrorType)Utility.GetSafeInt(reader["UDFPacketFailureReasonID"]));
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetInvalidUDFDownloadErrorsByID: Could not retrieve UDF Errors", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return invalidErrorList;
        }

        /// <summary>
        /// Maps from Zentevik' TherapyDataContainers to Data Access Layers!
        /// </summary>
        /// <param name="transportType">Therapy Data containers' enum for Transport Type</param>
        /// <returns>Data Access Layer enum transport type</returns>
        public DalTransportTypes mapTransportType(TransportTypes transportType)
        {
            // Unknown is only the starting value. Every listed case assigns the result, and a
            // value without a case throws, so this initial value never becomes the returned result
            // on its own.
            DalTransportTypes dalTransportType = DalTransportTypes.Unknown;

            // For example, TransportTypes.Serial gives DalTransportTypes.Modem and SmartCard gives
            // ManualImport. MapDalTransportType below maps each of these six pairs back the other
            // way, so a round trip returns the original value.
            switch (transportType)
            {
                case TransportTypes.Unknown:
                    dalTransportType = DalTransportTypes.Unknown;
                    break;
                case TransportTypes.Ethernet:
                    dalTransportType = DalTransportTypes.Network;
                    break;
                case TransportTypes.Serial:
                    dalTransportType = DalTransportTypes.Modem;
                    break;
                case TransportTypes.SmartCard:
                    dalTransportType = DalTransportTypes.ManualImport;
                    break;
                case TransportTypes.USB:
                    dalTransportType = DalTransportTypes.USB;
                    break;
                case TransportTypes.RoHIAPI:
                    dalTransportType = DalTransportTypes.Hosting;
                    break;
                default:
                    // A TransportTypes value without a case throws TherapyDeviceDataException.
                    // InsertDownload calls this method for @DownloadSourceID, so a transport value
                    // missing here stops that download from being stored.
                    throw new TherapyDeviceDataException("DAL - trouble mapping transport type");
            }
            return dalTransportType;
        }

        /// <summary>
        /// Maps from Encore.DataAccessLayer's DalTransportTypes enumeration to Zentevik.Obtedex.TherapyDataContainers.Base namespace's TransportTypes
        /// </summary>
        /// <param name="dalTransportType">Data Access Layer's DalTransportTypes enumeration element</param>
        /// <returns>Zentevik.Obtedex.TherapyDataContainers.Base namespace's TransportTypes enumeration element</returns>
        public TransportTypes MapDalTransportType(DalTransportTypes dalTransportType)
        {
            // This is the inverse of mapTransportType. For example, DalTransportTypes.Network
            // returns TransportTypes.Ethernet, and mapping that result forward again gives
            // Network.
            TransportTypes transportType = TransportTypes.Unknown;

            switch (dalTransportType)
            {
                case DalTransportTypes.Network:
                    transportType = TransportTypes.Ethernet;
                    break;
                case DalTransportTypes.Modem:
                    transportType = TransportTypes.Serial;
                    break;
                case DalTransportTypes.ManualImport:
                    transportType = TransportTypes.SmartCard;
                    break;
                case DalTransportTypes.USB:
                    transportType = TransportTypes.USB;
                    break;
                case DalTransportTypes.Unknown:
                    transportType = TransportTypes.Unknown;
                    break;
                case DalTransportTypes.Hosting:
                    transportType = TransportTypes.RoHIAPI;
                    break;
                default:
                    // Any DalTransportTypes value outside the six handled ones throws instead of
                    // falling back to Unknown.
                    throw new TherapyDeviceDataException("DAL - trouble mapping transport type");
            }

            return transportType;
        }

        /// <summary>
        /// Maps from Zentevik' TherapyDataContainers to Data Access Layers!
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public DalDeviceDataSource mapDeviceDataSource(DeviceDataSource dataSource)
        {
            // The result becomes @FormatID in InsertDownload. Most cases map to the member with
            // the same name; a few map to a member with a different name, for example
            // PGlideFactory to PrismaGlideFactory, SystemOne600 to System1_600 and System1_680_A01
            // to System1_E680_A01.
            DalDeviceDataSource deviceSource = DalDeviceDataSource.Unknown;

            switch (dataSource)
            {
                case DeviceDataSource.RDAS5_4:
                    deviceSource = DalDeviceDataSource.RDAS5_4;
                    break;
                case DeviceDataSource.DreamStation:
                    deviceSource = DalDeviceDataSource.DreamStation;
                    break;
                case DeviceDataSource.SystemOne600:
                    deviceSource = DalDeviceDataSource.System1_600;
                    break;
                case DeviceDataSource.System1_634:
                    deviceSource = DalDeviceDataSource.System1_634;
                    break;
                case DeviceDataSource.System1_63E:
                    deviceSource = DalDeviceDataSource.System1_63E;
                    break;
                case DeviceDataSource.System1_655:
                    deviceSource = DalDeviceDataSource.System1_654;
                    break;
                case DeviceDataSource.System1_75X:
                    deviceSource = DalDeviceDataSource.System1_754;
                    break;
                case DeviceDataSource.System1_757:
                    deviceSource = DalDeviceDataSource.System1_755;
                    break;
                case DeviceDataSource.System1_950:
                    deviceSource = DalDeviceDataSource.System1_756;
                    break;
                case DeviceDataSource.System1_GoldSeal:
                    deviceSource = DalDeviceDataSource.System1_757;
                    break;
                case DeviceDataSource.RDAS5_7M:
                    deviceSource = DalDeviceDataSource.RDAS5_7M;
                    break;
                case DeviceDataSource.System1_680_A01:
                    deviceSource = DalDeviceDataSource.System1_E680_A01;
                    break;
                case DeviceDataSource.System1_760X:
                    deviceSource = DalDeviceDataSource.System1_E760X;
                    break;
                case DeviceDataSource.System1_953:
                    deviceSource = DalDeviceDataSource.System1_953;
                    break;
                case DeviceDataSource.SystemOne500:
                    deviceSource = DalDeviceDataSource.SystemOne500;
                    break;
                case DeviceDataSource.SystemOne500EV:
                    deviceSource = DalDeviceDataSource.SystemOne500EV;
                    break;
                case DeviceDataSource.HYCiAPI:
                    deviceSource = DalDeviceDataSource.HYCiAPI;
                    break;
                case DeviceDataSource.QueueProcessor:
                    deviceSource = DalDeviceDataSource.QueueProcessor;
                    break;
                case DeviceDataSource.MasterFormat:
                    deviceSource = DalDeviceDataSource.MasterFormat;
                    break;
                case DeviceDataSource.GIADeviceFactory:
                    deviceSource = DalDeviceDataSource.GIADeviceFactory;
                    break;
                case DeviceDataSource.NeptuneFactory:
                    deviceSource = DalDeviceDataSource.NeptuneFactory;
                    break;
                case DeviceDataSource.HypnosFactory:
                    deviceSource = DalDeviceDataSource.HypnosFactory;
                    break;
                case DeviceDataSource.NeptuneFactoryNoPart2:
                    deviceSource = DalDeviceDataSource.NeptuneFactoryNoPart2;
                    break;
                case DeviceDataSource.PGlideFactory:
                    deviceSource = DalDeviceDataSource.PrismaGlideFactory;
                    break;
                case DeviceDataSource.SSG:
                    deviceSource = DalDeviceDataSource.SSG;
                    break;
                case DeviceDataSource.LogicaCS1200:
                    deviceSource = DalDeviceDataSource.LogicaCS1200;
                    break;
                case DeviceDataSource.LogicaBLM:
                    deviceSource = DalDeviceDataSource.LogicaBLM;
                    break;
                case DeviceDataSource.Serendipity2D:
                    deviceSource = DalDeviceDataSource.Serendipity2D;
                    break;
                case DeviceDataSource.AvoxO2Concentrator:
                    deviceSource = DalDeviceDataSource.AvoxO2Concentrator;
                    break;
                case DeviceDataSource.IntellOXAir:
                    deviceSource = DalDeviceDataSource.IntellOXAir;
                    break;
                case DeviceDataSource.ItreliaConcentrator:
                    deviceSource = DalDeviceDataSource.ItreliaConcentrator;
                    break;
                case DeviceDataSource.AirColleague:
                    deviceSource = DalDeviceDataSource.AirColleague;
                    break;
                case DeviceDataSource.SJMDevice:
                    deviceSource = DalDeviceDataSource.SJMDevice;
                    break;
                case DeviceDataSource.TransOxy:
                    deviceSource = DalDeviceDataSource.TransOxy;
                    break;
                case DeviceDataSource.SPO2_Nonin:
                    deviceSource = DalDeviceDataSource.SPO2_Nonin;
                    break;
                case DeviceDataSource.SPO2_Zeno:
                    deviceSource = DalDeviceDataSource.SPO2_Zeno;
                    break;
                case DeviceDataSource.LifeStats_RM:
                    deviceSource = DalDeviceDataSource.LifeStats_RM;
                    break;
                case DeviceDataSource.EDI_SWLog:
                    deviceSource = DalDeviceDataSource.EDI_SWLog;
                    break;
                case DeviceDataSource.TransOxyMainlineV1_2:
                    deviceSource = DalDeviceDataSource.TransOxyMainlineV1_2;
                    break;
                case DeviceDataSource.EncoreSky:
                    deviceSource = DalDeviceDataSource.EncoreSky;
                    break;
                case DeviceDataSource.SPO2_Nonin8963:
                    deviceSource = DalDeviceDataSource.SPO2_Nonin8963;
                    break;
                // A source without a case throws. Through InsertDownload, that aborts the EDI
                // insert with a DataAccessException.
                default:
                    // Wah-wah! Developer forgot to add a note to the data access layer..
                    throw new TherapyDeviceDataException("DAL - trouble mapping device data source");
            }
            return deviceSource;
        }

        /// <summary>
        /// Get suspect download candidates from within a given window
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public IList<int> GetSuspectDownloadCandidatesByTime(int patientId, DateTime start, DateTime end)
        {
            // Errors are logged instead of thrown, so an empty list can mean either that there are
            // no candidates or that the query failed.
            var candidates = new List<int>();

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetSuspectDownloadCandidatesByTime"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    // The window is passed as the first and last session times, and each returned
                    // row contributes its InteractionID to the list.
                    sqlCommand.AddInParameter("@FirstSessionTime ", SqlDbType.DateTime, start);
                    sqlCommand.AddInParameter("@LastSessionTime", SqlDbType.DateTime, end);

                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (reader.Read())
                        {
                            candidates.Add(Utility.GetSafeInt(reader["InteractionID"]));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.LogError("Failed to get suspect download candidates by time for patient: " + patientId, ex, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return candidates;
        }

        // Insert FOSQ score
        public void InsertFosqScore(int patientID, int interactionID, double score)
        {
            // FOSQ, short FOSQ and ESS scores are all written by the InsertQuestionnaireSummary
            // procedure with the same four parameters. SqlDbType.Real is a four-byte float, so the
            // double score is sent at single precision.
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    sqlCommand.AddInParameter("@Score", SqlDbType.Real, score);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert fosq score for patient " + patientID, ex);
            }
        }

        // Insert ShortFOSQ
        public void InsertShortFosqScore(int patientID, int interactionID, double score)
        {
            // Builds the same command as InsertFosqScore, including the Real score type, and
            // throws DataAccessException on failure.
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    sqlCommand.AddInParameter("@Score", SqlDbType.Real, score);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert shortfosq score for patient " + patientID, ex);
            }
        }
        public void InsertEssScore(int patientID, int interactionID, int score)
        {
            // Same procedure as the FOSQ inserts, but the integer ESS score is sent as an Int
            // parameter.
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    sqlCommand.AddInParameter("@Score", SqlDbType.Int, score);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert ESS score for patient " + patientID, ex);
            }
        }

        public int InsertQuestionnairesInteraction(int companyID, InteractionTypes interactionType, int patientID, Guid interactionGUID, DateTime interactionDate)
        {
            // Creates an interaction row and returns the new ID from the @InteractionID output
            // parameter. A failure throws, so -1 is never returned from a failed call.
            int interactionID = -1;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertInteraction"))
                {
                    sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    // The interaction type enum is sent as its int value in a TinyInt parameter.
                    sqlCommand.AddInParameter("@InteractionTypeID", SqlDbType.TinyInt, (int)interactionType);
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    // An empty GUID is sent as DBNull rather than as a GUID value.
                    if (interactionGUID == Guid.Empty)
                    {
                        sqlCommand.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                    }
                    else
                    {
                        sqlCommand.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, interactionGUID);
                    }

                    sqlCommand.AddInParameter("@InteractionTime", SqlDbType.DateTime, interactionDate);
                    sqlCommand.AddOutParameter("@InteractionID", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(sqlCommand);

                    interactionID = Utility.GetSafeInt(sqlCommand.GetParameterValue("@InteractionID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not create interaction id for company " + companyID + " patient " + patientID, ex);
            }
            return interactionID;
        }

        public void insertQuestionnaire(int patientID, QuestionnaireData q, int interactionID)
        {
            try
            {
                // All answers are written inside one transaction. Each question gets its own
                // command, and any failure rolls back every answer already written, so either all
                // answers are stored or none are.
                DBEncore.BeginTransaction();
                // An empty question list commits an empty transaction and stores nothing.
                foreach (Question question in q.Questions)
                {
                    using (var sqlCommand = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                        sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                        sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                        sqlCommand.AddInParameter("@QuestionNum", SqlDbType.Int, question.QuestionNumber);
                        sqlCommand.AddInParameter("@Answer", SqlDbType.Int, question.Answer);
                        DBEncore.ExecuteNonQuery(sqlCommand);
                    }
                }

                DBEncore.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                // The rollback runs before the exception is wrapped and thrown, so no partial set
                // of answers is left committed.
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert questionnaire for patient " + patientID, ex);
            }
        }

        public bool InsertDeviceDiagnostics(DownloadInfo dl)
        {
            // The method does nothing when the diagnostics list is null or empty.
            bool success = true;

            if (dl.DeviceDiagnostics != null && dl.DeviceDiagnostics.Count > 0)
            {
                try
                {
                    // Entries are collected into a DataTable shaped for the
                    // dbo.udtDeviceDiagnosticInformation table type, so all entries reach the
                    // server in a single procedure call.
                    using (var tbl = new DataTable("udtDeviceDiagnosticInformation"))
                    {
                        tbl.Columns.Add("PatientID", typeof(int));
                        tbl.Columns.Add("Timestamp", typeof(DateTime));
                        tbl.Columns.Add("DeviceSerial", typeof(string));
                        tbl.Columns.Add("EventCode", typeof(int));
                        tbl.Columns.Add("EventCategoryID", typeof(int));
                        tbl.Columns.Add("DeviceModel", typeof(string));
                        tbl.Columns.Add("AdditionalArgs", typeof(byte[]));
                        tbl.Columns.Add("InteractionID", typeof(int));
                        tbl.Columns.Add("DeviceFirmwareVersion", typeof(string));
                        tbl.Columns.Add("EncoreID", typeof(string));


                        // Every row carries the download's patient and interaction IDs. Only the
                        // timestamp, code, category and extra data come from the entry itself.
                        foreach (DeviceDiagnostic entry in dl.DeviceDiagnostics)
                        {
                            DataRow r = tbl.NewRow();
                            r["PatientID"] = dl.PatientId;
                            r["Timestamp"] = entry.Timestamp;
                            r["EventCode"] = entry.Code;
                            r["EventCategoryID"] = entry.Category;
                            r["AdditionalArgs"] = entry.Data;
                            r["InteractionID"] = dl.InteractionId;

                            // Without PTD, the device columns are set to DBNull. EncoreID is not
                            // assigned in that branch and keeps the DBNull that a new DataRow
                            // starts with.
                            if (dl.PTD != null)
                            {
                                r["DeviceSerial"] = dl.PTD.SerialNumber;
                                r["DeviceModel"] = dl.PTD.ModelNumber;
                                r["DeviceFirmwareVersion"] = dl.PTD.DeviceFirmwareVersion;
                                r["EncoreID"] = dl.PTD.ModemEncoreID; // This will be null for all non-web based downloads.
                            }
                            else
                            {
                                r["DeviceSerial"] = System.DBNull.Value;
                                r["DeviceModel"] = System.DBNull.Value;
                                r["DeviceFirmwareVersion"] = System.DBNull.Value;
                            }
                            tbl.Rows.Add(r);
                        }

                        using (var sqlCommand = DBEncore.CreateCommand("InsertDeviceDiagnosticInformation"))
                        {
                            sqlCommand.AddInParameter("@DeviceDiagnosticInformation", "dbo.udtDeviceDiagnosticInformation", tbl);
                            DBEncore.ExecuteNonQuery(sqlCommand);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors are logged with the patient ID and are not rethrown.
                    Log.LogError("Could not insert device diagnostics for patient " + dl.PatientId, ex, MethodBase.GetCurrentMethod().DeclaringType);
                }
            }
            return success;
        }

        public bool InsertDeviceStatus(DeviceStatusDataContainer deviceStatus)
        {
            // The whole status is written in one call. success turns true only after the call has
            // run, and exceptions are logged rather than thrown.
            bool success = false;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertDeviceStatus"))
                {
                    // Device identity comes from the container, while the user name and company
                    // come from the inherited context further down.
                    sqlCommand.AddInParameter("@SerialNumber", SqlDbType.NVarChar, deviceStatus.DeviceSerialNumber);
                    sqlCommand.AddInParameter("@UnitModel", SqlDbType.NVarChar, deviceStatus.UnitModelNumber);
                    sqlCommand.AddInParameter("@DeviceFirmwareVersion", SqlDbType.NVarChar, deviceStatus.DeviceFirmwareVersion);

                    sqlCommand.AddInParameter("@TotalAutoTrialDays", SqlDbType.SmallInt, deviceStatus.TotalAutoIQTrialDays);
                    // The Rx day counts use TinyInt, so their values must lie between 0 and 255.
                    sqlCommand.AddInParameter("@AutoTrialRxDaysIssued", SqlDbType.TinyInt, deviceStatus.AutoTrialRxDaysIssued);
                    sqlCommand.AddInParameter("@AutoTrialRxDaysUsed", SqlDbType.TinyInt, deviceStatus.AutoTrialRxDaysUsed);

                    sqlCommand.AddInParameter("@MinimumTherapyHoursAchieved", SqlDbType.Bit, deviceStatus.MinimumTherapyHoursAchieved);
                    sqlCommand.AddInParameter("@ContinuousTherapyHoursAchieved", SqlDbType.Bit, deviceStatus.ContinuousTherapyHoursAchieved);
                    sqlCommand.AddInParameter("@IsInAutoTrialMode", SqlDbType.Bit, deviceStatus.IsInAutoTrialMode);
                    sqlCommand.AddInParameter("@IsInCPAPCheckMode", SqlDbType.Bit, deviceStatus.IsInCPAPCheckMode);

                    // These five flags carry the same names as the output parameters read by
                    // GetDeviceCapableFlagsForPatient.
                    sqlCommand.AddInParameter("@AutoBiLevelTrialCapable", SqlDbType.Bit, deviceStatus.AutoBiLevelTrialCapable);
                    sqlCommand.AddInParameter("@BiLevelTrialCapable", SqlDbType.Bit, deviceStatus.BiLevelTrialCapable);
                    sqlCommand.AddInParameter("@AutoTrialCapable", SqlDbType.Bit, deviceStatus.AutoTrialCapable);
                    sqlCommand.AddInParameter("@CPAPCheckCapable", SqlDbType.Bit, deviceStatus.CPAPCheckCapable);
                    sqlCommand.AddInParameter("@GPAPCapable", SqlDbType.Bit, deviceStatus.GPAPCapable);
                    sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, this.CompanyID);

                    sqlCommand.AddInParameter("@AutoModeCapable", SqlDbType.Bit, deviceStatus.AutoModeCapable);
                    sqlCommand.AddInParameter("@SuperComplianceCapable", SqlDbType.Bit, deviceStatus.SuperComplianceCapable);

                    DBEncore.ExecuteNonQuery(sqlCommand);

                    success = true;
                }
            }
            catch (System.Exception ex)
            {
                Log.LogError("Could not insert device status " + deviceStatus.DeviceSerialNumber, ex, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return success;
        }

        /// <summary>
        /// Inserts the bi-level trial expiration date
        /// </summary>
        /// <param name="patientID">The patient ID</param>
        /// <param name="expirationDate">The expiration date of the bi-level trial</param>
        /// <returns>Successful=Ture, failed=false</returns>
        public bool InsertBiLevelTrialExpiration(int patientID, DateTime expirationDate)
        {
            // Failures are logged and reported as false. GetBiLevelTrialExpirationByPatient reads
            // the stored date back.
            bool success = false;
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertBiLevelTrialExpiration"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddInParameter("@ExpirationDate", SqlDbType.DateTime, expirationDate);
                    sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Written with the inherited Username and CompanyID rather than values passed
                    // in.
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);

                    DBEncore.ExecuteNonQuery(sqlCommand);

                    success = true;
                }
            }
            catch (System.Exception ex)
            {
                Log.LogError("Could not insert BiLevel trial expiration date for patient " + patientID, ex, MethodBase.GetCurrentMethod().DeclaringType);
            }

            return success;
        }

        /// <summary>
        /// Gets the bi-level trial expiration date for a patient
        /// </summary>
        /// <param name="patientID"></param>
        /// <returns>The expiration date for the bi-level trial</returns>
        public DateTime GetBiLevelTrialExpirationByPatient(int patientID)
        {
            // The date comes back in the @ExpirationDate output parameter and is converted with
            // Utility.GetSafeDateTime. A failure throws instead of returning the starting value.
            DateTime expirationDate = DateTime.MinValue;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetBiLevelTrialExpiration"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    sqlCommand.AddOutParameter("@ExpirationDate", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(sqlCommand);

                    expirationDate = Utility.GetSafeDateTime(sqlCommand.GetParameterValue("@ExpirationDate"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve the expiration date for patient :  " + patientID, ex);
            }

            return expirationDate;
        }

        /// <summary>
        /// Get last stored device status for a given serial number
        /// </summary>
        /// <param name="serialNumber">The serial number of the device</param>
        /// <returns>DeviceStatusDataContainer object</returns>
        public DeviceStatusDataContainer GetDeviceStatusBySerialNumber(string serialNumber)
        {
            // Null when the procedure returns no row. Only the first row is read.
            DeviceStatusDataContainer deviceStatus = null;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceStatusData"))
                {
                    sqlCommand.AddInParameter("@SerialNumber", SqlDbType.NVarChar, serialNumber);

                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        if (reader.Read())
                        {
                            deviceStatus = new DeviceStatusDataContainer();

                            // Uses the nullable Utility converters throughout.
                            // GetAllDeviceTrialStatusData, by contrast, uses them only for
                            // AutoModeCapable and SuperComplianceCapable.
                            deviceStatus.AutoBiLevelTrialCapable = Utility.GetSafeNullableBoolean(reader["AutoBiLevelTrialCapable"]);
                            deviceStatus.CPAPCheckCapable = Utility.GetSafeNullableBoolean(reader["CPAPCheckCapable"]);
                            deviceStatus.AutoTrialCapable = Utility.GetSafeNullableBoolean(reader["AutoTrialCapable"]);
                            deviceStatus.AutoTrialRxDaysIssued = Utility.GetSafeNullableInt(reader["AutoTrialRxDaysIssued"]);
                            deviceStatus.AutoTrialRxDaysUsed = Utility.GetSafeNullableInt(reader["AutoTrialRxDaysUsed"]);
                            deviceStatus.BiLevelTrialCapable = Utility.GetSafeNullableBoolean(reader["BiLevelTrialCapable"]);
                            deviceStatus.ContinuousTherapyHoursAchieved = Utility.GetSafeNullableBoolean(reader["ContinuousTherapyHoursAchieved"]);
                            deviceStatus.DeviceSerialNumber = Utility.GetSafeString(reader["SerialNumber"]);
                            deviceStatus.IsInCPAPCheckMode = Utility.GetSafeNullableBoolean(reader["IsInCPAPCheckMode"]);
                            deviceStatus.IsInAutoTrialMode = Utility.GetSafeNullableBoolean(reader["IsInAutoTrialMode"]);
                            deviceStatus.MinimumTherapyHoursAchieved = Utility.GetSafeNullableBoolean(reader["MinimumTherapyHoursAchieved"]);
                            // The TotalAutoTrialDays column is stored in the container's
                            // TotalAutoIQTrialDays.
                            deviceStatus.TotalAutoIQTrialDays = Utility.GetSafeNullableInt(reader["TotalAutoTrialDays"]);
                            deviceStatus.UnitModelNumber = Utility.GetSafeString(reader["UnitModel"]);
                            deviceStatus.DeviceFirmwareVersion = Utility.GetSafeString(reader["DeviceFirmwareVersion"]);
                            deviceStatus.GPAPCapable = Utility.GetSafeNullableBoolean(reader["GPAPCapable"]);
                            deviceStatus.AutoModeCapable = Utility.GetSafeNullableBoolean(reader["AutoModeCapable"]);
                            deviceStatus.SuperComplianceCapable = Utility.GetSafeNullableBoolean(reader["SuperComplianceCapable"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetDeviceTrialStatusDataBySerialNumber: Could not retrieve status data for device serial: " + serialNumber, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceStatus;
        }

        /// <summary>
        /// Get the device status and expiration date by serial number
        /// </summary>
        /// <param name="serialNumber">The device's serial number</param>
        /// <param name="patientID">The device's assigned patient ID</param>
        /// <param name="trialStatus">The trial status object that is populated</param>
        /// <param name="biLevelExpirationDate">The expiration date of the BiLevel status</param>
        public void GetAllDeviceTrialStatusData(string serialNumber, int patientID, out DeviceStatusDataContainer trialStatus, out DateTime biLevelExpirationDate)
        {
            // Both outs start as null and DateTime.MinValue and keep those values when no row
            // comes back.
            trialStatus = null;
            biLevelExpirationDate = DateTime.MinValue;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetAllDeviceStatusData"))
                {
                    sqlCommand.AddInParameter("@SerialNumber", SqlDbType.NVarChar, serialNumber);
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        // A single row brings both the device status and the patient's bi-level
                        // expiration date. This combines in one call what
                        // GetDeviceStatusBySerialNumber and GetBiLevelTrialExpirationByPatient
                        // read separately.
                        if (reader.Read())
                        {
                            trialStatus = new DeviceStatusDataContainer();

                            // Most fields here use the non-nullable converters, while
                            // AutoModeCapable and SuperComplianceCapable stay nullable as in
                            // GetDeviceStatusBySerialNumber.
                            trialStatus.AutoBiLevelTrialCapable = Utility.GetSafeBoolean(reader["AutoBiLevelTrialCapable"]);
                            trialStatus.CPAPCheckCapable = Utility.GetSafeBoolean(reader["CPAPCheckCapable"]);
                            trialStatus.AutoTrialCapable = Utility.GetSafeBoolean(reader["AutoTrialCapable"]);
                            trialStatus.AutoTrialRxDaysIssued = Utility.GetSafeInt(reader["AutoTrialRxDaysIssued"]);
                            trialStatus.AutoTrialRxDaysUsed = Utility.GetSafeInt(reader["AutoTrialRxDaysUsed"]);
                            trialStatus.BiLevelTrialCapable = Utility.GetSafeBoolean(reader["BiLevelTrialCapable"]);
                            trialStatus.ContinuousTherapyHoursAchieved = Utility.GetSafeBoolean(reader["ContinuousTherapyHoursAchieved"]);
                            trialStatus.DeviceSerialNumber = Utility.GetSafeString(reader["SerialNumber"]);
                            trialStatus.IsInCPAPCheckMode = Utility.GetSafeBoolean(reader["IsInCPAPCheckMode"]);
                            trialStatus.IsInAutoTrialMode = Utility.GetSafeBoolean(reader["IsInAutoTrialMode"]);
                            trialStatus.MinimumTherapyHoursAchieved = Utility.GetSafeBoolean(reader["MinimumTherapyHoursAchieved"]);
                            trialStatus.TotalAutoIQTrialDays = Utility.GetSafeInt(reader["TotalAutoTrialDays"]);
                            trialStatus.UnitModelNumber = Utility.GetSafeString(reader["UnitModel"]);
                            trialStatus.DeviceFirmwareVersion = Utility.GetSafeString(reader["DeviceFirmwareVersion"]);
                            // The expiration date goes into the out parameter, not into the status
                            // container.
                            biLevelExpirationDate = Utility.GetSafeDateTime(reader["ExpirationDate"]);
                            trialStatus.GPAPCapable = Utility.GetSafeBoolean(reader["GPAPCapable"]);
                            trialStatus.AutoModeCapable = Utility.GetSafeNullableBoolean(reader["AutoModeCapable"]);
                            trialStatus.SuperComplianceCapable = Utility.GetSafeNullableBoolean(reader["SuperComplianceCapable"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("GetDeviceTrialStatusDataBySerialNumber: Could not retrieve status data for device serial: " + serialNumber + " patient: " + patientID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Returns the device messages cleared time by serial number. this function is useful to determine
        /// if the device should go into bi-level trial, or CPAP compliance mode when there are active device messages
        /// If there is a clear message after the last image upload, then the trial status should be Compiant otherwise
        /// it should be played for to clear the messages and issue the trial
        /// </summary>
        /// <param name="deviceSerialNumber">The device's serial number</param>
        /// <returns>the datetime of which the device messages are cleared, null if one of the following: patient not found, no television message, or active messages</returns>
        public Nullable<DateTime> GetDeviceMessagesClearedBySerial(string deviceSerialNumber)
        {
            // The cleared time comes back in a DateTime output parameter and is converted with the
            // nullable converter, so null remains a possible result.
            Nullable<DateTime> lastClearedTime = null;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceMessagesClearedBySerial"))
                {
                    sqlCommand.AddInParameter("@DeviceSerial", SqlDbType.VarChar, deviceSerialNumber);
                    sqlCommand.AddOutParameter("@LastTimeStamp", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(sqlCommand);
                    lastClearedTime = Utility.GetSafeNullableDateTime(sqlCommand.GetParameterValue("@LastTimeStamp"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(string.Format("Unable to last time device messages clear for serial number : {0}", deviceSerialNumber), ex);
            }

            return lastClearedTime;
        }

        /// <summary>
        /// get device performance check by InteractionID
        /// </summary>
        /// <param name="interactionID">interaction ID</param>
        /// <returns>InteractionData which is a DevicePerformanceCheckInteractionData object</returns>
        public DevicePerformanceCheckInteractionData GetDevicePerformanceCheckByInteractionID(int interactionID)
        {
            // Null when the procedure returns no rows. Otherwise the rows are loaded by
            // LoadDevicePerformanceCheck, and the interaction time and creator are then taken from
            // output parameters.
            DevicePerformanceCheckInteractionData performanceCheckData = null;
            try
            {
                using (var cmd = DBEncore.CreateCommand("GetDevicePerformanceCheckByInteractionID"))
                {
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    cmd.AddOutParameter("@InteractionTime", SqlDbType.DateTime);
                    cmd.AddOutParameter("@CreatedBy", SqlDbType.Int);
                    // In ADO.NET, output parameter values become available only after the result
                    // set has been read completely, which filling the DataTable does. That is why
                    // they are read after GetDataTable and not before.
                    using (var dt = DBEncore.GetDataTable(cmd))
                    {
                        // This row check protects LoadDevicePerformanceCheck, which reads
                        // dt.Rows[0] without checking first.
                        if (dt.Rows.Count > 0)
                        {
                            performanceCheckData = LoadDevicePerformanceCheck(dt);
                        }
                        if (performanceCheckData != null)
                        {
                            performanceCheckData.InteractionTime = Utility.GetSafeDateTime(cmd.GetParameterValue("@InteractionTime"));
                            performanceCheckData.CreatedByPersonID = Utility.GetSafeInt(cmd.GetParameterValue("@CreatedBy"));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve Device Performance Check data by Interaction " + interactionID, ex);
            }
            return performanceCheckData;
        }

        /// <summary>
        /// get latest device performance check by patientID. 
        /// </summary>
        /// <param name="patientID"></param>
        /// <returns>sequence number of the latest device performance check</returns>
        public Nullable<byte> GetLatestDevicePerformanceCheckSequenceNumberByPatientID(int patientID)
        {
            // Returns null when the procedure gives no value.
            Nullable<byte> sequenceNumber = null;
            try
            {
                using (var cmd = DBEncore.CreateCommand("GetLatestDevicePerformanceCheckSequenceNumberByPatientID"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    var sequenceNumberStr = DBEncore.ExecuteScalar(cmd);
                    if (sequenceNumberStr != null)
                    {
                        // Unboxing with (byte) works only when the scalar is a boxed byte, as a
                        // TinyInt column gives. A DBNull or a value of another type throws
                        // InvalidCastException, which is wrapped below.
                        sequenceNumber = (byte) sequenceNumberStr;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve sequence on Latest Performance Check for patient " + patientID, ex);
            }
            return sequenceNumber;
        }

        #region Private Helpers

        /// <summary>
        /// loads a data table into DevicePerformanceCheckInteraction data container
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DevicePerformanceCheckInteractionData LoadDevicePerformanceCheck(DataTable dt)
        {
            // Header fields come from the first row: CompanyID and InteractionID only when those
            // columns exist, and DownloadSourceID always, so a table without that column throws.
            // Callers must pass at least one row.
            DevicePerformanceCheckInteractionData essentialData = new DevicePerformanceCheckInteractionData();

            if (dt.Columns.Contains("CompanyID"))
            {
                essentialData.InteractionCompanyID = Utility.GetSafeInt(dt.Rows[0]["CompanyID"]);
            }

            if (dt.Columns.Contains("InteractionID"))
            {
                essentialData.InteractionID = Utility.GetSafeInt(dt.Rows[0]["InteractionID"]);
            }

            // The source ID is cast to DalTransportTypes, the same enum that mapTransportType
            // produces for downloads.
            essentialData.DownloadSource = (DalTransportTypes)Utility.GetSafeInt(dt.Rows[0]["DownloadSourceID"]);

            // Each row becomes one performance code, appended in row order. CodeID and
            // SequenceNumber are unboxed directly as byte, so they must come from TinyInt columns,
            // and RawData must be a non-null binary value; the string data column goes through
            // GetSafeString.
            foreach (DataRow row in dt.Rows)
            {
                var aCode = new PerformanceCheckCodeRaw((byte)row["CodeID"],
                                                        (byte)row["SequenceNumber"],
                                                        new List<byte>((byte[])row["RawData"]),
                                                        Utility.GetSafeString(row["ObfuscatedStringData"]));

                essentialData.PerformanceCodes.Add(aCode);
            }
            return essentialData;
        }

        /// <summary>
        /// Insert device performance check data
        /// </summary>
        /// <param name="performanceCheckData"></param>
        /// <returns>success if insert operation works</returns>
        public bool InsertDevicePerformanceCheckData(DevicePerformanceCheckInteractionData performanceCheckData)
        {
            // Delegates to the two-argument overload with the inherited Username. That overload
            // also falls back to Username when it is given a null or empty name.
            return InsertDevicePerformanceCheckData(performanceCheckData, this.Username);
        }

        /// <summary>
        /// Insert device performance check data
        /// </summary>
        /// <param name="performanceCheckData"></param>
        /// <param name="userName"></param>
        /// <returns>success if insert operation works</returns>
        public bool InsertDevicePerformanceCheckData(DevicePerformanceCheckInteractionData performanceCheckData, string userName)
        {
            // Failures are logged and return false. On success, the new interaction ID is written
            // back into performanceCheckData.
            bool success = false;
            DataTable tbl = null;
            // A null or empty user name is replaced by the inherited Username.
            if (string.IsNullOrEmpty(userName))
            {
                userName = this.Username;
            }
            try
            {
                using (tbl = new DataTable("udtPerformanceCheck"))
                {
                    tbl.Columns.Add("CodeID", typeof(int));
                    tbl.Columns.Add("ObfuscatedStringData", typeof(string));
                    tbl.Columns.Add("RawData", typeof(byte[]));
                    tbl.Columns.Add("SequenceNumber", typeof(short));

                    // Each code becomes one row of the table-valued parameter, the reverse of
                    // LoadDevicePerformanceCheck: CodeNumber goes to CodeID, the list of raw bytes
                    // becomes an array, and Sequence goes to SequenceNumber.
                    foreach (PerformanceCheckCodeRaw code in performanceCheckData.PerformanceCodes)
                    {
                        DataRow tableRow = tbl.NewRow();
                        tableRow["CodeID"] = code.CodeNumber;
                        tableRow["ObfuscatedStringData"] = code.ObfuscatedCode;
                        tableRow["RawData"] = code.RawCode.ToArray();
                        tableRow["SequenceNumber"] = code.Sequence;
                        tbl.Rows.Add(tableRow);
                    }
                    using (var cmd = DBEncore.CreateCommand("InsertDevicePerformanceCheck"))
                    {
                        cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        // The interaction type is narrowed to short with Convert.ToInt16 for the
                        // SmallInt parameter.
                        cmd.AddInParameter("@InteractionTypeID", SqlDbType.SmallInt, Convert.ToInt16(performanceCheckData.InteractionType));
                        // A missing download source is sent as DBNull. Otherwise Convert.ToByte
                        // turns the enum into its TinyInt value.
                        if (performanceCheckData.DownloadSource != null)
                        {
                            cmd.AddInParameter("@DownloadSourceID", SqlDbType.TinyInt, Convert.ToByte(performanceCheckData.DownloadSource));
                        }
                        else
                        {
                            cmd.AddInParameter("@DownloadSourceID", SqlDbType.TinyInt, DBNull.Value);
                        }
                        cmd.AddInParameter("@PatientID", SqlDbType.Int, performanceCheckData.PatientID);
                        // Only a positive creator ID is sent; zero or below becomes DBNull.
                        if (performanceCheckData.CreatedByPersonID > 0)
                        {
                            cmd.AddInParameter("@CreatedBy",SqlDbType.Int,performanceCheckData.CreatedByPersonID);
                        }
                        else
                        {
                            cmd.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);                            
                        }
                        cmd.AddInParameter("@DevicePerformanceCheckData", "dbo.udtDevicePerformanceCheck", tbl);
                        // The procedure creates the interaction and returns its ID through this
                        // parameter, and the ID is copied into the container two lines below.
                        cmd.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                        DBEncore.ExecuteNonQuery(cmd);
                        performanceCheckData.InteractionID = Utility.GetSafeInt(cmd.GetParameterValue("@InteractionID"));
                        success = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.LogError("Could not insert device Performance Check Data for patient " + performanceCheckData.PatientID, ex, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {
                if (tbl != null)
                {
                    tbl.Dispose();
                }
            }

            return success;
        }

        public DeviceData GetLastDeviceModel(int patientId, DateTime startTime, DateTime endTime)
        {
            // A fresh DeviceData is returned even when no row matches, so callers never get null.
            var deviceData = new DeviceData();
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetLastDeviceModel"))
                {
                    sqlCommand.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    sqlCommand.AddInParameter("@StartTime", SqlDbType.DateTime, startTime);
                    sqlCommand.AddInParameter("@EndTime", SqlDbType.DateTime, endTime);

                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        // Every row overwrites the same object, so the last row the procedure
                        // returns decides the result.
                        while (reader.Read())
                        {
                            // A null DeviceID sets Type to None and takes the description text
                            // from DeviceType.Unknown. Otherwise the ID is cast to DeviceType and
                            // the description is derived from that value.
                            if (reader["DeviceID"] != DBNull.Value)
                            {
                                deviceData.Type = (Encore.DataContainers.DeviceType)Utility.GetSafeInt(reader["DeviceID"]);
                                deviceData.Description = Utility.ConvertEnumToString(deviceData.Type); 
                            }
                            else
                            {
                                deviceData.Type = Encore.DataContainers.DeviceType.None;
                                deviceData.Description = Utility.ConvertEnumToString(Encore.DataContainers.DeviceType.Unknown);
                            }

                            deviceData.Model = Utility.GetSafeString(reader["UnitModel"]);                            
                            deviceData.SerialNumber = Utility.GetSafeString(reader["UnitSerial"]);
                            deviceData.DeviceFirmwareVersion = Utility.GetSafeString(reader["DeviceFirmwareVersion"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve last device model", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceData;
        }

        public DeviceData GetDeviceModel(int interactionId)
        {
            // Same row handling as GetLastDeviceModel, including last-row-wins, but looked up by
            // interaction ID.
            var deviceData = new DeviceData();
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceModel"))
                {
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionId);

                    using (var reader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (reader.Read())
                        {
                            if (reader["DeviceID"] != DBNull.Value)
                            {
                                deviceData.Type = (Encore.DataContainers.DeviceType)Utility.GetSafeInt(reader["DeviceID"]);
                                deviceData.Description = Utility.ConvertEnumToString(deviceData.Type); 
                            }
                            else
                            {
                                deviceData.Type = Encore.DataContainers.DeviceType.None;
                                deviceData.Description = Utility.ConvertEnumToString(Encore.DataContainers.DeviceType.Unknown);
                            }

                            deviceData.Model = Utility.GetSafeString(reader["UnitModel"]);
                            deviceData.SerialNumber = Utility.GetSafeString(reader["UnitSerial"]);
                            deviceData.DeviceFirmwareVersion = Utility.GetSafeString(reader["DeviceFirmwareVersion"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(string.Format("Could not retrieve device model for interactionID: {0}", interactionId), ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceData;
        }

        /// <summary>
        /// Insert a ptd download
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="beginDateRange"></param>
        /// <param name="endDateRange"></param>
        /// <param name="therapyDeviceData"></param>
        /// <param name="interactionId"></param>
        /// <param name="userName"></param>
        /// <param name="maxAppSessionID">The max app session ID - used to calculate the next app session number for containment</param>
        /// <param name="lastUnitModeID">The last unit mode ID from the last session of the download - used to determine if the device was left in BiLevel mode</param>
        private void InsertDownload(int companyID, DateTime beginDateRange, DateTime endDateRange, PatientTherapyDeviceData therapyDeviceData, int interactionId, string userName, uint maxAppSessionID, UnitModes lastUnitModeId)
        {
            // Called from InsertEDITherapyDeviceData before the raw and summarized saves. The two
            // mapper calls run while the parameters are being built, so an unmapped data source or
            // transport throws before the procedure runs and is rethrown as DataAccessException.
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("InsertDownload"))
                {
                    sqlCommand.AddInParameter("@UserName", SqlDbType.VarChar, userName);
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    sqlCommand.AddInParameter("@InteractionID", SqlDbType.Int, interactionId);
                    sqlCommand.AddInParameter("@FirstSessionTime", SqlDbType.DateTime, beginDateRange);
                    sqlCommand.AddInParameter("@LastSessionTime", SqlDbType.DateTime, endDateRange);
                    sqlCommand.AddInParameter("@UnitSerial", SqlDbType.VarChar, therapyDeviceData.SerialNumber);
                    sqlCommand.AddInParameter("@UnitModel", SqlDbType.VarChar, therapyDeviceData.ModelNumber);
                    // US13107 - write expanded firmware version
                    sqlCommand.AddInParameter("@DeviceFirmwareVersion", SqlDbType.VarChar, therapyDeviceData.DeviceFirmwareVersion); //US18224
                    // The mapped enums are passed as TinyInt values, so each mapped member must
                    // fit in a byte.
                    sqlCommand.AddInParameter("@FormatID", SqlDbType.TinyInt, mapDeviceDataSource(therapyDeviceData.DataSource));
                    sqlCommand.AddInParameter("@DownloadSourceID", SqlDbType.TinyInt, mapTransportType(therapyDeviceData.TransportSource));
                    // maxAppSessionID is a uint sent as BigInt, which can hold its full range.
                    sqlCommand.AddInParameter("@MaxAppSessionID", SqlDbType.BigInt, maxAppSessionID);
                    sqlCommand.AddInParameter("@LastUnitModeID", SqlDbType.SmallInt, (short)lastUnitModeId);
                    DBEncore.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not create download interaction for company " + companyID + " interactionId " + interactionId, ex);
            }
        }
        /// <summary>
        /// Allow for back compatibility after migration to java API, session info in RRD will have DeviceSerialNumber and DevicePhysicalSessionID populated from java API Hence, Just mapping it
        /// allows to store the very same previous number in the 'old way'
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        class TherapySessionMetaData
        {
            /// <summary>
            /// Bundles a therapy session with its transport source, device serial number, device
            /// session ID and a nullable physical session ID.
            /// </summary>
            public TherapySession Session { get; set; }
            public TransportTypes TransportSource { get; set; }
            public string DeviceSerialNumber { get; set; }
            public int DeviceSessionID { get; set; }
            public uint? DevicePhysicalSessionID { get; set; }
        }
        #endregion
    }

}
