/*
 * Loads the data the bulk export needs from the database: therapy waveforms for one patient,
 * entity setting values for a set of IDs, device trial and device status rows, links between
 * download and prescription interactions per patient, and one user name for a company. Each method
 * builds a text SQL command through DBEncore, reads the rows with an IDataReader and maps each row
 * to result objects with the Utility conversion helpers. Any failure inside the query is rethrown
 * as a DataAccessException that keeps the original exception as its inner exception. Several
 * methods call DBEncore.Disconnect in a finally block, and the prescription-link and device-status
 * methods first check DoesTableExist and return an empty collection when the table is missing.
 * Waveform reading branches on the database version passed in, because the selected columns and
 * the meaning of SerializedType differ between 2.1 and 2.2 or later.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Encore.DataContainers.Entity;
using Encore.DAL.Interface.EPBulkExport;
using Encore.DAL.Serialization;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.DeviceData;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Zentevik.Obtedex.TherapySummarization.Main;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    /// <summary>
    /// Exclusive Class to be used by data export operations
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Gets therapy waveform data for data export for a patient
        /// </summary>
        /// <param name="patientID">The patient's ID</param>
        /// <returns>a dictionary of waveforms with interaction guids</returns>
        public IDictionary<int, IDictionary<uint, List<Channel>>> GetWaveFormData(int patientID, 
            int dbMajorVersion, int dbMinorVersion)
        {
            // Outer key is the interaction ID and inner key is the application session ID. For
            // example, rows (interaction 7, session 12) and (interaction 7, session 13) end up as
            // one outer entry 7 holding two inner entries, 12 and 13.
            IDictionary<int, IDictionary<uint, List<Channel>>> therapyWaveForms = new Dictionary<int, IDictionary<uint, List<Channel>>>();

            // Shared by both version branches and reset to null for each row; it only carries the
            // new inner dictionary when an interaction is seen for the first time.
            IDictionary<uint, List<Channel>> sessionWaveForms = null;
            
            // DBv2.1
            if (dbMajorVersion == 2 && dbMinorVersion == 1)
            {
                // The finally block calls Disconnect whether the read succeeds or throws.
                try
                {
                    // The batch first resolves the patient's company through
                    // GetCompanyIDByPatient, so WaveForms is filtered by CompanyID as well as by
                    // the patient's interactions. The 2.1 schema exposes a Compressed column,
                    // which the 2.2 query replaces with CompressionTypeID.
                    var sql = @"DECLARE @CompanyID SMALLINT
                                    EXEC dbo.GetCompanyIDByPatient @PatientID, @CompanyID OUTPUT

                                    SELECT InteractionID, 
                                           WaveFormData,
                                           AppSessionID,
                                           Version,
                                           SerializedType,
                                           Compressed
                                    FROM [EncoreWarehouse].dbo.WaveForms WITH (NOLOCK)
                                    WHERE CompanyID = @CompanyID
                                          AND InteractionID IN (SELECT InteractionID 
                                                                          FROM Interaction WITH (NOLOCK) 
                                                                          WHERE PatientID = @PatientID)";

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        // Only @PatientID is supplied from code; @CompanyID is declared and filled
                        // inside the SQL batch itself.
                        command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            while (reader.Read())
                            {
                                // The interaction ID groups rows into the outer dictionary, so
                                // rows for the same interaction may arrive in any order.
                                int interactionID = Utility.GetSafeInt(reader["InteractionID"]);

                                sessionWaveForms = null;

                                // Decides whether this row starts a new interaction group or
                                // extends an existing one.
                                bool dictionaryContainsKey = therapyWaveForms.TryGetValue(interactionID, out sessionWaveForms);

                                //Key already exists
                                if (dictionaryContainsKey == true)
                                {
                                    // We don't serialize type but the only supported type is SessionList.. So it is okay                                   
                                    uint sessionID = (uint)Utility.GetSafeInt64(reader["AppSessionID"]);
                                    // In 2.1 each row decodes to a whole list of channels through
                                    // PopulateWaveFormData21, so there is no per-channel merging
                                    // as in the later branch.
                                    List<Channel> waveForms = PopulateWaveFormData21(reader);
                                    // Adding through ICollection<KeyValuePair> throws if the
                                    // interaction already holds this session ID. That exception is
                                    // caught below and rethrown as a DataAccessException, so two
                                    // 2.1 rows with the same interaction and session end the whole
                                    // read.
                                    therapyWaveForms[interactionID].Add(new KeyValuePair<uint, List<Channel>>(sessionID, waveForms));
                                }
                                //key not found.. add new
                                else
                                {

                                    // We don't serialize type but the only supported type is SessionList.. So it is okay                                   
                                    uint sessionID = (uint)Utility.GetSafeInt64(reader["AppSessionID"]);
                                    // The row is decoded the same way as in the branch above; only
                                    // the dictionary handling differs.
                                    List<Channel> waveForms = PopulateWaveFormData21(reader);

                                    // A fresh inner dictionary is created per new interaction so
                                    // each interaction keeps its own session map.
                                    sessionWaveForms = new Dictionary<uint, List<Channel>>();
                                    sessionWaveForms.Add(new KeyValuePair<uint, List<Channel>>(sessionID, waveForms));
                                    // The new interaction ID cannot already be present here,
                                    // because TryGetValue just returned false for it.
                                    therapyWaveForms.Add(new KeyValuePair<int, IDictionary<uint,List<Channel>>>(interactionID, sessionWaveForms));
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The original exception is kept as the inner exception, so the cause stays
                    // visible to callers.
                    throw new DataAccessException("Unable to retrieve wave form from DB version 2.1 data for patient " + patientID, ex);
                }
                finally
                {
                    // Runs after the reader and command have been disposed by their using blocks.
                    DBEncore.Disconnect();
                }
            }
            // DBv2.2 or higher
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 2))
            {
                // Same try/finally shape as the 2.1 branch, so Disconnect runs on success and
                // failure.
                try
                {
                    // Same filtering as the 2.1 query, but it selects CompressionTypeID instead of
                    // Compressed.
                    var sql = @"DECLARE @CompanyID SMALLINT
                                    EXEC dbo.GetCompanyIDByPatient @PatientID, @CompanyID OUTPUT

                                    SELECT InteractionID, 
                                           WaveFormData,
                                           AppSessionID,
                                           Version,
                                           SerializedType,
                                           CompressionTypeID
                                    FROM [EncoreWarehouse].dbo.WaveForms WITH (NOLOCK)
                                    WHERE CompanyID = @CompanyID
                                          AND InteractionID IN (SELECT InteractionID 
                                                                          FROM Interaction WITH (NOLOCK) 
                                                                          WHERE PatientID = @PatientID)";

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            while (reader.Read())
                            {
                                int interactionID = Utility.GetSafeInt(reader["InteractionID"]);

                                sessionWaveForms = null;

                                bool dictionaryContainsKey = therapyWaveForms.TryGetValue(interactionID, out sessionWaveForms);
                                // The stored type decides the row shape. A ChannelSetList row
                                // holds many channels, and any other value is treated as a single
                                // channel.
                                StoredTherapyDataTypes serializedType = (StoredTherapyDataTypes)Utility.GetSafeInt(reader["SerializedType"]);

                                // The 64-bit value is cast to uint; in an unchecked context only
                                // the low 32 bits are kept, so 4294967297 becomes session 1.
                                uint sessionID = (uint)Utility.GetSafeInt64(reader["AppSessionID"]);
                                // Stays null until one of the branches below decodes the row.
                                List<Channel> waveForms = null;

                                //Key already exists
                                if (dictionaryContainsKey == true)
                                {
                                    // A list row fills the whole session at once and is added as a
                                    // new session entry. If this interaction already has that
                                    // session ID, Add throws and the read fails.
                                    if (serializedType == StoredTherapyDataTypes.ChannelSetList)
                                    {
                                        // PopulateWaveFormDataList decodes all channels stored in
                                        // the one row.
                                        waveForms = PopulateWaveFormDataList(reader);
                                        therapyWaveForms[interactionID].Add(new KeyValuePair<uint, List<Channel>>(sessionID, waveForms));
                                    }
                                    else // this assumes it is ChannelSet.
                                    {
                                        // Single-channel rows for the same session are merged into
                                        // one list. For example, three ChannelSet rows for
                                        // interaction 7 and session 12 produce one list of three
                                        // channels under 7 and 12.
                                        Channel waveForm = PopulateWaveFormDataSingle(reader);
                                        // Looks up the session inside the existing interaction's
                                        // dictionary; waveForms receives the stored list when the
                                        // session is found.
                                        if (therapyWaveForms[interactionID].TryGetValue(sessionID, out waveForms))
                                        {
                                            // The list is already referenced by the dictionary, so
                                            // appending to it updates the stored entry without
                                            // writing it back.
                                            waveForms.Add(waveForm);
                                        }
                                        else
                                        {
                                            // This is the first single-channel row for this
                                            // session within a known interaction.
                                            waveForms = new List<Channel>();
                                            waveForms.Add(waveForm);
                                            // The session ID is absent, as TryGetValue just
                                            // showed, so this Add cannot collide.
                                            therapyWaveForms[interactionID].Add(new KeyValuePair<uint, List<Channel>>(sessionID, waveForms));
                                        }
                                    }
                                }
                                //key not found.. add new
                                else
                                {

                                    // This is the first row for the interaction, and it is decoded
                                    // the same two ways as above.
                                    if (serializedType == StoredTherapyDataTypes.ChannelSetList)
                                    {
                                        waveForms = PopulateWaveFormDataList(reader);
                                    }
                                    else // this assumes it is ChannelSet.
                                    {
                                        // A single channel is wrapped in a new list so both row
                                        // shapes are stored as List<Channel>.
                                        Channel waveForm = PopulateWaveFormDataSingle(reader);
                                        waveForms = new List<Channel>();
                                        waveForms.Add(waveForm);
                                    }

                                    // The new interaction gets its own session dictionary with
                                    // this one session.
                                    sessionWaveForms = new Dictionary<uint, List<Channel>>();
                                    sessionWaveForms.Add(new KeyValuePair<uint, List<Channel>>(sessionID, waveForms));
                                    therapyWaveForms.Add(new KeyValuePair<int, IDictionary<uint, List<Channel>>>(interactionID, sessionWaveForms));
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The message includes the version numbers because this branch covers 2.2 and
                    // every later version.
                    throw new DataAccessException("Unable to retrieve wave form data from DB version " + dbMajorVersion.ToString() + "." +
                        dbMinorVersion.ToString() + " for patient " + patientID, ex);
                }
                finally
                {
                    // Releases the connection opened for this branch.
                    DBEncore.Disconnect();
                }
            }
            else
            {
                // Versions below 2.1, for example 1.5 or 2.0, reach this throw without running any
                // query. It lies outside the try blocks, so it reaches the caller as is.
                throw new DataAccessException("Incompatible database version for waveform export, DB Version: " +
                    dbMajorVersion.ToString() + "." + dbMinorVersion.ToString());
            }

            // A patient with no waveform rows yields an empty dictionary rather than null.
            return therapyWaveForms;
        }

        
        /// <summary>
        /// Gets the entity settings for the given entity IDs.
        /// </summary>
        /// <param name="patientIDsToGetSettingsFor">The Patient IDs.</param>
        /// <returns>A collection of entity setting.</returns>
        public EntitySettings GetEntitySettings(IEnumerable<int> patientIDsToGetSettingsFor)
        {
            // Returned empty when no IDs are given, and otherwise filled from the query.
            EntitySettings settings = new EntitySettings();

            // The early return avoids running a query with an empty IN list; the trimming step
            // below relies on at least one ID having been appended. Count() and the later foreach
            // each enumerate the sequence, so a lazy sequence is evaluated twice.
            if (patientIDsToGetSettingsFor.Count() == 0)
            {
                return settings;
            }

            // Only rows with EntityHierarchyLevelID 5 are read, and the IN list is completed from
            // the given IDs below.
            StringBuilder sql = new StringBuilder(@"SELECT
                      [esv].[EntityHierarchyLevelID],
                      [esv].[EntityID],
                      [esv].[EntitySettingDefinitionID],
                      [esv].[Value]
                    FROM
                      [dbo].[EntitySettingValue] [esv] (NOLOCK)
                    WHERE
                      [esv].[EntityHierarchyLevelID] = 5 AND
                      [esv].[EntityID] IN (");

            // IDs are written as integer literals into the statement. For IDs 3 and 8 the builder
            // ends with "IN (3, 8, ", and the trim then yields "IN (3, 8)".
            foreach (int patientID in patientIDsToGetSettingsFor)
            {
                sql.Append(patientID).Append(", ");
            }

            // remove the last ", " and add closing ")"
            sql.Remove(sql.Length - 2, 2).Append(")");

            // The statement has no parameters, so the command is created from this text alone.
            string sqlStatement = sql.ToString();

            try
            {
                using (ISqlCommandWrapper wrapper = DBEncore.CreateCommand(CommandType.Text, sqlStatement))
                {
                    using (IDataReader reader = DBEncore.GetDataReader(wrapper))
                    {
                        while (reader.Read())
                        {
                            // Each row becomes one EntitySetting with the raw Value object, the
                            // entity ID, the definition looked up by its ID and the hierarchy
                            // level cast to the enum. The first constructor argument is passed as
                            // false for every row.
                            settings.Add(
                                new EntitySetting(
                                    false,
                                    reader["Value"],
                                    Utility.GetSafeInt(reader["EntityID"]),
                                    EntitySettingDefinitions.GetDefinitionById(Utility.GetSafeInt(reader["EntitySettingDefinitionID"])),
                                    (EntityHierarchyLevel)Utility.GetSafeInt(reader["EntityHierarchyLevelID"])));
                        }

                        // Returning inside the using blocks still disposes the reader and command
                        // before the caller receives the result.
                        return settings;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // This method has no finally block, so Disconnect is not called here.
                throw new Encore.Exception.DataAccessException("Could not retrieve entity settings", ex);
            }
        }

        /// <summary>
        /// Gets auto-IQ device trial status data for bulk export file
        /// </summary>
        /// <returns>Device trial status info</returns>
        public IList<AutoIQTrialStatusDT> GetAutoIQTrialStatusData()
        {
            // An empty list is returned when the table has no rows.
            IList<AutoIQTrialStatusDT> autoIQTrialstatusData = new List<AutoIQTrialStatusDT>();

            try
            {
                // Reads the whole DeviceTrialStatus table with no filter; DISTINCT removes rows
                // that match in every selected column.
                string sql = @"SELECT DISTINCT SerialNumber, 
                                                            UnitModel,
                                                            DeviceFirmwareVersion,
                                                            TotalAutoTrialDays,
                                                            AutoTrialRxDaysIssued,
                                                            AutoTrialRxDaysUsed,
                                                            MinimumTherapyHoursAchieved,
                                                            ContinuousTherapyHoursAchieved,
                                                            IsInAutoCheckMode,
                                                            IsInAutoTrialMode,
                                                            AutoBiLevelTrialCapable,
                                                            BiLevelTrialCapable,
                                                            AutoTrialCapable,
                                                            AutoCheckCapable
                                            FROM [dbo].DeviceTrialStatus";

                // There is no table-existence check here, unlike in GetDeviceStatusData.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            // Each row maps to one AutoIQTrialStatusDT. The day counts are
                            // narrowed from int, and in an unchecked context the byte casts keep
                            // only the low 8 bits, so 300 becomes 44.
                            autoIQTrialstatusData.Add(
                            new AutoIQTrialStatusDT
                            {
                                SerialNumber = Utility.GetSafeString(reader["SerialNumber"]),
                                UnitModel = Utility.GetSafeString(reader["UnitModel"]),
                                DeviceFirmwareVersion = Utility.GetSafeString(reader["DeviceFirmwareVersion"]),
                                TotalAutoTrialDays = (ushort)Utility.GetSafeInt(reader["TotalAutoTrialDays"]),
                                AutoTrialRxDaysIssued = (byte)Utility.GetSafeInt(reader["AutoTrialRxDaysIssued"]),
                                AutoTrialRxdaysUsed = (byte)Utility.GetSafeInt(reader["AutoTrialRxDaysUsed"]),
                                MinimumTherapyHoursAchieved = Utility.GetSafeBoolean(reader["MinimumTherapyHoursAchieved"]),
                                ContinuousTherapyHoursAchieved = Utility.GetSafeBoolean(reader["ContinuousTherapyHoursAchieved"]),
                                IsInAutoCheckMode = Utility.GetSafeBoolean(reader["IsInAutoCheckMode"]),
                                IsInAutoTrialMode = Utility.GetSafeBoolean(reader["IsInAutoTrialMode"]),
                                AutoBiLevelTrialCapable = Utility.GetSafeBoolean(reader["AutoBiLevelTrialCapable"]),
                                BiLevelTrialCapable = Utility.GetSafeBoolean(reader["BiLevelTrialCapable"]),
                                AutoTrialCapable = Utility.GetSafeBoolean(reader["AutoTrialCapable"]),
                                AutoCheckCapable = Utility.GetSafeBoolean(reader["AutoCheckCapable"])
                            });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the query or in the mapping is reported under this one message.
                throw new DataAccessException("Could not retrieve device trial status data", ex);
            }

            // The list is only returned after the reader has been read to its end.
            return autoIQTrialstatusData;
        }

        /// <summary>
        /// Gets the download prescription links associated to each patient
        /// </summary>
        /// <returns>A collection of download prescription links with the key being the patient ID</returns>
        public IDictionary<int, IList<DownloadPrescriptionLinkDT>> GetPatientDownloadPrescriptionLinks(int companyID)
        {
            // The key is the patient ID, and each value is that patient's list of
            // download-to-prescription links.
            IDictionary<int, IList<DownloadPrescriptionLinkDT>> patientDLRxLinks = new Dictionary<int, IList<DownloadPrescriptionLinkDT>>();

            // When the DownloadPrescription table is missing, no query runs and an empty
            // dictionary is returned.
            if (DoesTableExist("DownloadPrescription"))
            {
                try
                {
                    // Interaction is joined twice, once for the download side and once for the
                    // prescription side, and both must be undeleted and in the same company. The
                    // patient comes from the download interaction, and DISTINCT collapses repeated
                    // link rows.
                    string sql = @"SELECT DISTINCT DLInteraction.PatientID, DLInteraction.InteractionGUID AS DLInteractionGUID, RxInteraction.InteractionGUID AS RxInteractionGUID
                                   FROM [EncoreDB].[dbo].[DownloadPrescription]
	                                    INNER JOIN [EncoreDB].[dbo].[Interaction] DLInteraction 
		                                      ON DownloadPrescription.CompanyID = DLInteraction.CompanyID AND DownloadPrescription.DownloadInteractionID = DLInteraction.InteractionID
                                                    AND DLInteraction.Deleted = 0
	                                    INNER JOIN [EncoreDB].[dbo].[Interaction] RxInteraction
		                                      ON DownloadPrescription.CompanyID = RxInteraction.CompanyID AND DownloadPrescription.PrescriptionInteractionID = RxInteraction.InteractionID
                                                    AND RxInteraction.Deleted = 0
                                   WHERE DownloadPrescription.CompanyID = @CompanyID";


                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        // The company filter is the only parameter, so every patient of the
                        // company is included.
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            while (reader.Read())
                            {
                                // Rows are grouped by the patient of the download interaction.
                                int patientID = Utility.GetSafeInt(reader["PatientID"]);
                                DownloadPrescriptionLinkDT DLRxLink = new DownloadPrescriptionLinkDT();

                                // PopulateDownloadRxLink maps the current row's two interaction
                                // GUID columns into the link object.
                                DLRxLink = PopulateDownloadRxLink(reader);                               

                                IList<DownloadPrescriptionLinkDT> dlrxLinks;
                                // Decides whether the patient already has a list to append to.
                                bool dictionaryContainsKey = patientDLRxLinks.TryGetValue(patientID, out dlrxLinks);

                                //Key already exists
                                if (dictionaryContainsKey == true)
                                {
                                    // The link is appended to the list already stored for this
                                    // patient.
                                    patientDLRxLinks[patientID].Add(DLRxLink);
                                }
                                //key not found.. add new
                                else
                                {
                                    // The first link for a patient creates that patient's list.
                                    dlrxLinks = new List<DownloadPrescriptionLinkDT>();
                                    dlrxLinks.Add(DLRxLink);
                                    patientDLRxLinks.Add(new KeyValuePair<int, IList<DownloadPrescriptionLinkDT>>(patientID, dlrxLinks));
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The original exception is kept as the inner exception.
                    throw new DataAccessException("Could not retrieve download prescription data", ex);
                }
                finally
                {
                    // Disconnect runs on success and failure, but only when the table exists,
                    // because the whole try block sits inside the existence check.
                    DBEncore.Disconnect();
                }
            }

            // Patients without links do not appear as keys.
            return patientDLRxLinks;
        }

        /// <summary>
        /// Gets the download prescription links associated to each patient
        /// </summary>
        /// <returns>A collection of download prescription links with the key being the patient ID</returns>
        public IDictionary<int, IList<DownloadPrescriptionLinkDT>> GetPatientDownloadPrescriptionLinks(IList<int> patientIDs, int companyID)
        {
            // Same shape as the company-wide overload, restricted to the given patients.
            IDictionary<int, IList<DownloadPrescriptionLinkDT>> patientDLRxLinks = new Dictionary<int, IList<DownloadPrescriptionLinkDT>>();

            // When the table is missing, an empty dictionary is returned without building the ID
            // table.
            if (DoesTableExist("DownloadPrescription"))
            {
                try
                {
                    // The extra inner join against the @PatientIDs table parameter keeps only
                    // download interactions whose patient is in the given list. An empty list
                    // therefore yields no rows and an empty dictionary.
                    string sql = @"SELECT DISTINCT DLInteraction.PatientID, DLInteraction.InteractionGUID AS DLInteractionGUID, RxInteraction.InteractionGUID AS RxInteractionGUID
                                   FROM [EncoreDB].[dbo].[DownloadPrescription]
	                                    INNER JOIN [EncoreDB].[dbo].[Interaction] DLInteraction 
		                                      ON DownloadPrescription.CompanyID = DLInteraction.CompanyID AND DownloadPrescription.DownloadInteractionID = DLInteraction.InteractionID
                                                    AND DLInteraction.Deleted = 0
                                        INNER JOIN @PatientIDs patientIDtable
							                      ON patientIDtable.ID = DLInteraction.PatientID
	                                    INNER JOIN [EncoreDB].[dbo].[Interaction] RxInteraction
		                                      ON DownloadPrescription.CompanyID = RxInteraction.CompanyID AND DownloadPrescription.PrescriptionInteractionID = RxInteraction.InteractionID
                                                    AND RxInteraction.Deleted = 0
                                   WHERE DownloadPrescription.CompanyID = @CompanyID";

                    // The IDs are placed in a DataTable with column "ID", which matches
                    // patientIDtable.ID in the SQL.
                    DataTable patientIDTable = Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        // The table is sent as a structured parameter of type dbo.GenIDs, so the
                        // IDs are not written into the SQL text.
                        command.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDTable);
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            while (reader.Read())
                            {
                                // From here on the grouping matches the company-wide overload.
                                int patientID = Utility.GetSafeInt(reader["PatientID"]);
                                DownloadPrescriptionLinkDT DLRxLink = new DownloadPrescriptionLinkDT();

                                // PopulateDownloadRxLink maps the row exactly as in the other
                                // overload.
                                DLRxLink = PopulateDownloadRxLink(reader);                                

                                IList<DownloadPrescriptionLinkDT> dlrxLinks;
                                bool dictionaryContainsKey = patientDLRxLinks.TryGetValue(patientID, out dlrxLinks);

                                //Key already exists
                                if (dictionaryContainsKey == true)
                                {
                                    // The link is appended to the existing list for this patient.
                                    patientDLRxLinks[patientID].Add(DLRxLink);
                                }
                                //key not found.. add new
                                else
                                {
                                    // The first link for a patient creates that patient's list.
                                    dlrxLinks = new List<DownloadPrescriptionLinkDT>();
                                    dlrxLinks.Add(DLRxLink);
                                    patientDLRxLinks.Add(new KeyValuePair<int, IList<DownloadPrescriptionLinkDT>>(patientID, dlrxLinks));
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // This uses the same message as the other overload, so the two calls cannot be
                    // told apart by the message alone.
                    throw new DataAccessException("Could not retrieve download prescription data", ex);
                }
                finally
                {
                    // Disconnect runs only when the existence check above passed.
                    DBEncore.Disconnect();
                }
            }

            // Patients from the list that have no links do not appear as keys.
            return patientDLRxLinks;
        }

        /// <summary>
        /// Gets device status data for bulk export file
        /// </summary>
        /// <returns>Device status info</returns>
        public IList<DeviceStatusDT> GetDeviceStatusData()
        {
            // An empty list is returned when the table is missing or has no rows.
            IList<DeviceStatusDT> deviceStatusData = new List<DeviceStatusDT>();

            // The existence check lets this method run against databases without a DeviceStatus
            // table.
            if (DoesTableExist("DeviceStatus"))
            {
                try
                {
                    // Reads the whole DeviceStatus table. Compared with the trial-status query, it
                    // uses the CPAP check columns and adds the GPAP, auto mode and super
                    // compliance capability flags.
                    string sql = @"SELECT DISTINCT SerialNumber, 
                                                            UnitModel,
                                                            DeviceFirmwareVersion,
                                                            TotalAutoTrialDays,
                                                            AutoTrialRxDaysIssued,
                                                            AutoTrialRxDaysUsed,
                                                            MinimumTherapyHoursAchieved,
                                                            ContinuousTherapyHoursAchieved,
                                                            IsInCPAPCheckMode,
                                                            IsInAutoTrialMode,
                                                            AutoBiLevelTrialCapable,
                                                            BiLevelTrialCapable,
                                                            AutoTrialCapable,
                                                            CPAPCheckCapable,
                                                            GPAPCapable,
                                                            AutoModeCapable,
                                                            SuperComplianceCapable
                                            FROM [dbo].DeviceStatus";

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            while (reader.Read())
                            {
                                // The numeric fields are narrowed as in the trial-status mapping,
                                // and each boolean column maps to the property of the same name.
                                deviceStatusData.Add(
                                new DeviceStatusDT
                                {
                                    SerialNumber = Utility.GetSafeString(reader["SerialNumber"]),
                                    UnitModel = Utility.GetSafeString(reader["UnitModel"]),
                                    DeviceFirmwareVersion = Utility.GetSafeString(reader["DeviceFirmwareVersion"]),
                                    TotalAutoTrialDays = (ushort)Utility.GetSafeInt(reader["TotalAutoTrialDays"]),
                                    AutoTrialRxDaysIssued = (byte)Utility.GetSafeInt(reader["AutoTrialRxDaysIssued"]),
                                    AutoTrialRxdaysUsed = (byte)Utility.GetSafeInt(reader["AutoTrialRxDaysUsed"]),
                                    MinimumTherapyHoursAchieved = Utility.GetSafeBoolean(reader["MinimumTherapyHoursAchieved"]),
                                    ContinuousTherapyHoursAchieved = Utility.GetSafeBoolean(reader["ContinuousTherapyHoursAchieved"]),
                                    IsInCPAPCheckMode = Utility.GetSafeBoolean(reader["IsInCPAPCheckMode"]),
                                    IsInAutoTrialMode = Utility.GetSafeBoolean(reader["IsInAutoTrialMode"]),
                                    AutoBiLevelTrialCapable = Utility.GetSafeBoolean(reader["AutoBiLevelTrialCapable"]),
                                    BiLevelTrialCapable = Utility.GetSafeBoolean(reader["BiLevelTrialCapable"]),
                                    AutoTrialCapable = Utility.GetSafeBoolean(reader["AutoTrialCapable"]),
                                    CPAPCheckCapable = Utility.GetSafeBoolean(reader["CPAPCheckCapable"]),
                                    GPAPCapable = Utility.GetSafeBoolean(reader["GPAPCapable"]),
                                    AutoModeCapable = Utility.GetSafeBoolean(reader["AutoModeCapable"]),
                                    SuperComplianceCapable = Utility.GetSafeBoolean(reader["SuperComplianceCapable"])
                                });
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The original exception is kept as the inner exception.
                    throw new DataAccessException("Could not retrieve device trial status data", ex);
                }
            }

            // This method has no finally block, so Disconnect is not called here.
            return deviceStatusData;
        }

        /// <summary>
        /// Gets office admin user names for users linked to company ID
        /// </summary>
        /// <param name="companyID">Company ID</param>
        /// <returns>User name of an office admin for a company</returns>
        public string GetOfficeAdminUserForCompany(int companyID)
        {
            // Stays null when the company has no user with the matching role.
            string userName = null;

            try
            {
                // Users are joined to Person on both company and ID, then through PersonRole to
                // Role, and filtered to RoleID 5 within the company.
                string sql = @"SELECT	Users.UserName
                    FROM	dbo.Users WITH(NOLOCK)
		                INNER JOIN dbo.Person WITH(NOLOCK) ON Users.CompanyID = Person.CompanyID 
										AND Users.UserID = Person.PersonID
		                INNER JOIN dbo.PersonRole WITH(NOLOCK) ON Person.PersonID = PersonRole.PersonID
		                INNER JOIN dbo.[Role] WITH(NOLOCK) ON [Role].RoleID = PersonRole.RoleID
                    WHERE	[Role].RoleID = 5 AND Person.CompanyID = @CompanyID";

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // The company ID filters Person, and through the join it also limits which
                    // Users rows can match.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // Only the first row is read before the loop stops. The query has no ORDER
                        // BY, so when several users match, which one is returned is not fixed.
                        while (reader.Read())
                        {
                            userName = Utility.GetSafeString(reader["UserName"]);
                            // Stopping after one row leaves any remaining rows unread when the
                            // reader is disposed.
                            break;
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                // The company ID is included in the message to identify the failing lookup.
                throw new DataAccessException("Unable to find office admin users for company " + companyID, ex);
            }
            finally
            {
                // Disconnect runs whether a user was found, none was found or the query threw.
                DBEncore.Disconnect();
            }

            // Callers must handle null, which is returned when no matching user exists.
            return userName;
        }
    }
}
