/*
 * Reads equipment prescriptions and stored therapy downloads from the database into transfer
 * objects for bulk export. The SQL text and the row mapping are chosen by the schema version the
 * caller passes in. The batch prescription query takes a table-valued list of patient IDs and the
 * instance CompanyID, and groups the rows into a per-patient dictionary. A separate per-patient
 * query reads the older Prescriptions_Old table for one patient. The therapy read works out the
 * company inside its own SQL, decompresses each stored blob and collects one download object per
 * row, with database and mapping failures wrapped in DataAccessException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Encore.DAL.Interface.EPBulkExport;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.EDI.DataContainers.Types.Interaction;

using Encore.Utilities;
using System.Data.SqlTypes;
using Encore.DataContainers;
using Phil = Zentevik.Obtedex.TherapyDataContainers.Base;
namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region Equipment Prescription Function
        /// <summary>
        /// Gets the equpiment prescription detail
        /// </summary>
        /// <param name="patientIDS"></param>
        /// <returns></returns>
        public IDictionary<int, IList<AccessoryPrescriptionDT>> GetEquipmentPrescriptions(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion)
        {
            // The result maps each patient ID that has at least one matching prescription to its
            // list. A patient with none gets no key at all rather than an empty list, so callers
            // must use TryGetValue or ContainsKey. Rows arrive ordered by InteractionGUID and are
            // appended in read order, so each list keeps that order.
            IDictionary<int, IList<AccessoryPrescriptionDT>> accessories = new Dictionary<int, IList<AccessoryPrescriptionDT>>();
            // Holds only the object built for the current row. Each iteration replaces it, and the
            // list that received the previous object keeps its own reference.
            AccessoryPrescriptionDT prescription = null;
            try
            {
                // Schema 2.1 and 2.2 use the query without Equipment.EquipmentGUID. Version 2.3
                // and later, including any major version above 2, takes the next branch. Anything
                // else, such as 2.0 or 1.x, reaches the throw at the end.
                if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
                {

                    // DISTINCT removes identical rows produced by the joins, for example when the
                    // same patient ID appears twice in the parameter table. The Person join on
                    // both PersonID and CompanyID keeps only interactions whose patient belongs to
                    // the interaction's company. The two correlated subqueries turn creator and
                    // prescriber PersonIDs into GUIDs, and each yields NULL when no Person row
                    // matches.
                    const string sSQLStatement = @"SELECT	DISTINCT Interaction.PatientID,
			                                        Interaction.InteractionGUID,
			                                        Interaction.InteractionTypeID,
			                                        Interaction.InteractionTime,
			                                        Interaction.LastUpdateTime,
			                                        CreatedByPersonGuid = (SELECT Person.PersonGUID FROM Person WITH (NOLOCK) WHERE Person.PersonID= Interaction.CreatedBy),
			                                        Equipment.Description,    
			                                        Equipment.EquipmentTypeID,
			                                        Prescriptions.Comments,
			                                        PrescribedByGuid = (SELECT Person1.PersonGUID FROM Person Person1 WITH (NOLOCK) WHERE Person1.PersonID= Prescriptions.PrescribedBy),
			                                        Prescriptions.SerialNumber
                                                FROM    dbo.Interaction WITH (NOLOCK)
                                                        INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                                        INNER JOIN dbo.Person WITH (NOLOCK)
                                                                             ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                                                                AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                                        INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                            ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                        INNER JOIN dbo.Equipment WITH (NOLOCK)
                                                                             ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                                 WHERE   dbo.Interaction.CompanyID = @CompanyID
                                                 ORDER BY  Interaction.InteractionGUID";
                    // The ID list becomes a DataTable named Patients with an ID column. That
                    // column name must match patientIDtable.ID in the SQL, and the table must fit
                    // the dbo.GenIDs table type it is passed as.
                    DataTable patientIdTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                    using (ISqlCommandWrapper sqlCommandWrapper = DBEncore.CreateCommand(CommandType.Text, sSQLStatement))
                    {
                        // CompanyID is the instance member, not a value from the caller. Patient
                        // IDs in the list that belong to another company therefore return nothing.
                        sqlCommandWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        // Sent as a table-valued parameter of type dbo.GenIDs, so the whole
                        // patient batch is matched in one query instead of one round trip per
                        // patient.
                        sqlCommandWrapper.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIdTable);
                        using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommandWrapper))
                        {
                            while (dataReader.Read())
                            {
                                // Read separately from the populator because the patient ID is the
                                // grouping key, not a field taken from the prescription object.
                                int patientID = Utility.GetSafeInt(dataReader["PatientID"]);
                                // PopulateAccessoryPrescription is paired with this older result
                                // set. The 2.3+ branch uses PopulateAccessoryPrescription2 because
                                // its query adds EquipmentGUID.
                                prescription = PopulateAccessoryPrescription(dataReader);
                                IList<AccessoryPrescriptionDT> accList = null;
                                // Groups rows by patient. Worked trace: rows (5, A), (7, B), (5,
                                // C) give {5: [A, C], 7: [B]}. The first row for a patient creates
                                // its list, and later rows append to it.
                                bool isExists = accessories.TryGetValue(patientID, out accList);
                                if (isExists)
                                {
                                    // accList already holds this same list from TryGetValue, so
                                    // the indexer lookup reaches the same object.
                                    accessories[patientID].Add(prescription);
                                }
                                else
                                {
                                    accList = new List<AccessoryPrescriptionDT>();
                                    accList.Add(prescription);
                                    // Added through the ICollection of KeyValuePair interface. The
                                    // key is new here because TryGetValue just failed, so this Add
                                    // cannot meet a duplicate key.
                                    accessories.Add(new KeyValuePair<int, IList<AccessoryPrescriptionDT>>(patientID, accList));
                                }
                            }
                        }
                    }
                }
                else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    // Same joins, company filter, DISTINCT and ordering as the 2.1/2.2 query. The
                    // only change is Equipment.EquipmentGUID appended to the select list.
                    const string sSQLStatement = @"SELECT	DISTINCT Interaction.PatientID,
			                                        Interaction.InteractionGUID,
			                                        Interaction.InteractionTypeID,
			                                        Interaction.InteractionTime,
			                                        Interaction.LastUpdateTime,
			                                        CreatedByPersonGuid = (SELECT Person.PersonGUID FROM Person WITH (NOLOCK) WHERE Person.PersonID= Interaction.CreatedBy),
			                                        Equipment.Description,    
			                                        Equipment.EquipmentTypeID,
			                                        Prescriptions.Comments,
			                                        PrescribedByGuid = (SELECT Person1.PersonGUID FROM Person Person1 WITH (NOLOCK) WHERE Person1.PersonID= Prescriptions.PrescribedBy),
			                                        Prescriptions.SerialNumber,
                                                    Equipment.EquipmentGUID
                                                FROM    dbo.Interaction WITH (NOLOCK)
                                                        INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                                        INNER JOIN dbo.Person WITH (NOLOCK)
                                                                             ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                                                                AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                                        INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                            ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                        INNER JOIN dbo.Equipment WITH (NOLOCK)
                                                                             ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                                 WHERE   dbo.Interaction.CompanyID = @CompanyID
                                                 ORDER BY  Interaction.InteractionGUID";

                    // Built the same way as in the other branch, with the same Patients table name
                    // and ID column expected by dbo.GenIDs.
                    DataTable patientIdTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                    using (ISqlCommandWrapper sqlCommandWrapper = DBEncore.CreateCommand(CommandType.Text, sSQLStatement))
                    {
                        sqlCommandWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                       sqlCommandWrapper.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIdTable);
                        using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommandWrapper))
                        {
                            while (dataReader.Read())
                            {
                                int patientID = Utility.GetSafeInt(dataReader["PatientID"]);
                                // PopulateAccessoryPrescription2 is paired with this query because
                                // this result set carries the extra EquipmentGUID column.
                                prescription = PopulateAccessoryPrescription2(dataReader);
                                IList<AccessoryPrescriptionDT> accList = null;
                                // Same grouping as the 2.1/2.2 branch: a patient's first row
                                // creates the list, and later rows append in InteractionGUID
                                // order.
                                bool isExists = accessories.TryGetValue(patientID, out accList);
                                if (isExists)
                                {
                                    accessories[patientID].Add(prescription);
                                }
                                else
                                {
                                    accList = new List<AccessoryPrescriptionDT>();
                                    accList.Add(prescription);
                                    accessories.Add(new KeyValuePair<int, IList<AccessoryPrescriptionDT>>(patientID, accList));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Thrown inside the try, so the catch below wraps it again. Callers see the
                    // company message outermost, with this version message as the inner exception.
                    throw new DataAccessException("Unsupported database version found while retrieving Equipment Interactions");
                }
            }
            catch (System.Exception ex)
            {
                // Wraps parameter, reader and mapping errors alike, and the message names only the
                // company, not a patient. The dictionary built so far is not returned.
                throw new DataAccessException("Unable to retrieve the accessory prescriptions for all the patients in company : " + CompanyID, ex);
            }
            finally
            {
                // Runs on success and failure alike, after the using blocks have already disposed
                // the reader and the command.
                DBEncore.Disconnect();
            }
            // When no rows match, for example when every ID belongs to another company, this is an
            // empty dictionary, not null.
            return accessories;
        }

        /// <summary>
        /// Reads one patient's prescriptions from dbo.Prescriptions_Old rather than
        /// dbo.Prescriptions into a flat list in InteractionGUID order. It takes no version
        /// arguments and binds no company: the patient ID alone selects rows, and interactions
        /// flagged Deleted are skipped. Rows go through PopulateAccessoryPrescription, the same
        /// mapper the batch method uses for 2.1 and 2.2. Failures are wrapped in a
        /// DataAccessException that names the patient, and a patient with no rows gives an empty
        /// list.
        /// </summary>
        public IList<AccessoryPrescriptionDT> GetEquipmentPrescriptions_DataDrivenConversion(int patientID)
        {
            IList<AccessoryPrescriptionDT> accessories = new List<AccessoryPrescriptionDT>();
            AccessoryPrescriptionDT prescription = null;
            try
            {
                // The select list matches the 2.1/2.2 batch query without PatientID, which is not
                // needed because only one patient is read. The Person join on PersonID and
                // CompanyID keeps only interactions whose patient exists in the interaction's own
                // company.
                const string sSQLStatement = @"  SELECT	DISTINCT Interaction.InteractionGUID,
			                                Interaction.InteractionTypeID,
			                                Interaction.InteractionTime,
			                                Interaction.LastUpdateTime,
			                                CreatedByPersonGuid = (SELECT Person.PersonGUID FROM Person WITH (NOLOCK) WHERE Person.PersonID = Interaction.CreatedBy),
			                                Equipment.Description,    
			                                Equipment.EquipmentTypeID,
			                                Prescriptions_Old.Comments,
			                                PrescribedByGuid = (SELECT Person1.PersonGUID FROM Person Person1 WITH (NOLOCK) WHERE Person1.PersonID = Prescriptions_Old.PrescribedBy),
			                                Prescriptions_Old.SerialNumber
                                FROM    dbo.Interaction WITH (NOLOCK)
                                        INNER JOIN dbo.Person WITH (NOLOCK)
                                            ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                                AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                        INNER JOIN dbo.Prescriptions_Old WITH (NOLOCK)
                                            ON dbo.Prescriptions_Old.InteractionID = dbo.Interaction.InteractionID
                                        INNER JOIN dbo.Equipment WITH (NOLOCK)
                                            ON dbo.Prescriptions_Old.EquipmentID = dbo.Equipment.EquipmentID
                                 WHERE   dbo.Interaction.PatientID = @PatientID AND dbo.Interaction.Deleted = 0
                                ORDER BY  Interaction.InteractionGUID";

                using (ISqlCommandWrapper sqlCommandWrapper = DBEncore.CreateCommand(CommandType.Text, sSQLStatement))
                {
                    // The patient ID is the only parameter; this query has no @CompanyID.
                    sqlCommandWrapper.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommandWrapper))
                    {
                        while (dataReader.Read())
                        {
                            // Rows go straight into the list with no grouping, since all of them
                            // belong to the one patient.
                            prescription = PopulateAccessoryPrescription(dataReader);
                            accessories.Add(prescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Wraps SQL, reader and mapping errors with the patient ID, and the partly filled
                // list is discarded.
                throw new DataAccessException("Unable to retrieve the accessory prescriptions for the patient: " + patientID, ex);
            }
            return accessories;
        }
        #endregion

        #region Therapy Download Functions
        /// <summary>
        /// Retrieves Patient ID and Therapy data
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="dbMajorVersion"></param>
        /// <param name="dbMinorVersion"></param>
        /// <returns></returns>
        public TherapyDownloadsDT GetPatientTherapyData(int patientID, int dbMajorVersion, int dbMinorVersion)
        {
            // The container is created before the version check, so a successful return always has
            // a non-null Downloads list. A patient with no stored therapy gets an empty list and a
            // PatientGuid left at its default.
            TherapyDownloadsDT therapyData = new TherapyDownloadsDT();
            therapyData.Downloads = new List<DownloadDT>();
            // Schema 2.1 stores a Compressed flag and always uses GZip. Version 2.2 and later,
            // including any major version above 2, stores a CompressionTypeID per row instead.
            // Other versions, such as 2.0, fall through to the final else.
            if (dbMajorVersion == 2 && dbMinorVersion == 1)
            {
                try
                {
                    // The batch first looks up the patient's company through
                    // dbo.GetCompanyIDByPatient into a local @CompanyID, so the instance CompanyID
                    // is not used. Inner joins to Download and DownloadSources drop any repository
                    // row without a download record or a known source. The LEFT OUTER JOIN to
                    // Person keeps rows whose creator is missing, leaving CreatedByPersonGuid
                    // NULL.
                    const string sSQLStatement = @"DECLARE @CompanyID SMALLINT
                                     EXEC dbo.GetCompanyIDByPatient @PatientID, @CompanyID OUTPUT

                                    SELECT  Interaction.PatientID,
		                                    Person2.PersonGUID as PatientGUID,
		                                    TherapyDataRepository.Compressed,
		                                    TherapyDataRepository.TherapyData,
		                                    TherapyDataRepository.Version,
		                                    TherapyDataRepository.SerializedType,
		                                    Interaction.InteractionID,
		                                    Interaction.InteractionGUID,
		                                    Interaction.InteractionTypeID,
		                                    Interaction.InteractionTime,
		                                    Interaction.LastUpdateTime,
		                                    Person.PersonGUID as CreatedByPersonGuid,
		                                    DownloadSources.Description as DownloadSource, 
		                                    Download.DownloadSourceID,
		                                    Download.DateCreated,
                                            Download.UnitModel,
                                            Download.UnitSerial
	                                    FROM EncoreWarehouse.dbo.TherapyDataRepository WITH (NOLOCK)
	                                    JOIN dbo.Interaction WITH (NOLOCK) ON Interaction.CompanyID = EncoreWarehouse.dbo.TherapyDataRepository.CompanyID
					                                                    AND Interaction.CompanyID = @CompanyID
					                                                    AND Interaction.InteractionID = EncoreWarehouse.dbo.TherapyDataRepository.InteractionID
	                                    JOIN dbo.Download WITH (NOLOCK) ON Interaction.CompanyID = Download.CompanyID
					                                                    AND Interaction.InteractionID = Download.InteractionID
	                                    JOIN dbo.DownloadSources WITH (NOLOCK) ON Download.DownloadSourceID = DownloadSources.DownloadSourceID
	                                    JOIN dbo.Person Person2 WITH (NOLOCK) ON Interaction.PatientID = Person2.PersonID
					                                    AND Person2.CompanyID = @CompanyID
	                                    LEFT OUTER JOIN dbo.Person WITH (NOLOCK) ON Interaction.CompanyID = Person.CompanyID
					                                                    AND Interaction.CreatedBy = Person.PersonID	
	                                    WHERE TherapyDataRepository.CompanyID = @CompanyID
	                                    AND Interaction.CompanyID = @CompanyID
	                                    AND Interaction.PatientID = @PatientID
                                        AND Interaction.Deleted = 0";

                    using (ISqlCommandWrapper sqlCommandWrapper = DBEncore.CreateCommand(CommandType.Text, sSQLStatement))
                    {
                        // Only @PatientID is bound, because @CompanyID is declared and filled
                        // inside the SQL batch.
                        sqlCommandWrapper.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                        using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommandWrapper))
                        {
                            while (dataReader.Read())
                            {
                                // Every row carries the same patient, because the WHERE fixes
                                // PatientID and Person2 joins on it. Overwriting PatientGuid on
                                // each row therefore leaves that one patient's GUID.
                                therapyData.PatientGuid = Utility.GetSafeGuid(dataReader["PatientGUID"]);
                                DownloadDT download = new DownloadDT();
                                // The Compressed flag chooses between GZip decompression and
                                // taking the stored bytes as they are. A NULL TherapyData makes
                                // the byte[] cast throw InvalidCastException, which the catch
                                // below wraps.
                                bool compressed = Utility.GetSafeBoolean(dataReader["Compressed"]);                                
                                if (compressed)
                                {
                                    // Decompression happens here, so consumers of DownloadDT
                                    // always receive uncompressed bytes whatever the storage form.
                                    download.TherapyData = Compression.Compression.Decompress((byte[])dataReader["TherapyData"], Compression.CompressionTypes.GZip);
                                }
                                else
                                {
                                    download.TherapyData = (byte[])dataReader["TherapyData"];
                                }
                                download.Version = Utility.GetSafeInt(dataReader["Version"]);
                                download.SerialzedType = (Phil.StoredTherapyDataTypes)Utility.GetSafeInt(dataReader["SerializedType"]);
                                download.DeviceModel = Utility.GetSafeString(dataReader["UnitModel"]);
                                download.DeviceSerial = Utility.GetSafeString(dataReader["UnitSerial"]);
                                // The 2.1 query selects no DeviceFirmwareVersion column, so an
                                // empty string is set instead of reading a column that does not
                                // exist.
                                download.DeviceFirmwareVersion = string.Empty;
                                // In this branch the download source ID is cast straight to
                                // TransportTypes. The 2.2+ branch passes it through
                                // MapTransportTypes instead.
                                download.TransportSource = (Phil.TransportTypes)Utility.GetSafeInt(dataReader["DownloadSourceID"]);
                                download.PatientGuid = Utility.GetSafeGuid(dataReader["PatientGUID"]);
                                download.InteractionType2 = (Encore.DataContainers.InteractionTypes)Utility.GetSafeInt(dataReader["InteractionTypeID"]);
                                download.InteractionTime = Utility.GetSafeDateTime(dataReader["InteractionTime"]);
                                download.LastUpdate = Utility.GetSafeDateTime(dataReader["LastUpdateTime"]);
                                download.CreatedBy = Utility.GetSafeGuid(dataReader["CreatedByPersonGuid"]);
                                // EntityId carries the interaction GUID as text, while
                                // DownloadInteractionID carries the numeric interaction key from
                                // the same row.
                                download.EntityId = Utility.GetSafeString(dataReader["InteractionGUID"]);
                                download.DownloadInteractionID = Utility.GetSafeInt(dataReader["InteractionID"]);
                                therapyData.Downloads.Add(download);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Reader, cast and decompression failures all end here with version 2.1 named,
                    // and downloads already collected are discarded.
                    throw new DataAccessException("Unable to retrieve therapy downloads from DB version 2.1 for patient :" + patientID, ex);
                }
                finally
                {
                    // Disconnects whether or not the read succeeded, after the using blocks have
                    // closed the reader and the command.
                    DBEncore.Disconnect();
                }
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 2))
            {
                try
                {
                    // Same batch, joins and filters as the 2.1 query, except that Compressed is
                    // replaced by CompressionTypeID and Download.DeviceFirmwareVersion is added to
                    // the select list.
                    const string sSQLStatement = @"DECLARE @CompanyID SMALLINT
                                     EXEC dbo.GetCompanyIDByPatient @PatientID, @CompanyID OUTPUT

                                    SELECT  Interaction.PatientID,
		                                    Person2.PersonGUID as PatientGUID,
		                                    TherapyDataRepository.CompressionTypeID,
		                                    TherapyDataRepository.TherapyData,
		                                    TherapyDataRepository.Version,
		                                    TherapyDataRepository.SerializedType,
		                                    Interaction.InteractionID,
		                                    Interaction.InteractionGUID,
		                                    Interaction.InteractionTypeID,
		                                    Interaction.InteractionTime,
		                                    Interaction.LastUpdateTime,
		                                    Person.PersonGUID as CreatedByPersonGuid,
		                                    DownloadSources.Description as DownloadSource, 
		                                    Download.DownloadSourceID,
		                                    Download.DateCreated,
                                            Download.UnitModel,
                                            Download.UnitSerial,
                                            Download.DeviceFirmwareVersion
	                                    FROM EncoreWarehouse.dbo.TherapyDataRepository WITH (NOLOCK)
	                                    JOIN dbo.Interaction WITH (NOLOCK) ON Interaction.CompanyID = EncoreWarehouse.dbo.TherapyDataRepository.CompanyID
					                                                    AND Interaction.CompanyID = @CompanyID
					                                                    AND Interaction.InteractionID = EncoreWarehouse.dbo.TherapyDataRepository.InteractionID
	                                    JOIN dbo.Download WITH (NOLOCK) ON Interaction.CompanyID = Download.CompanyID
					                                                    AND Interaction.InteractionID = Download.InteractionID
	                                    JOIN dbo.DownloadSources WITH (NOLOCK) ON Download.DownloadSourceID = DownloadSources.DownloadSourceID
	                                    JOIN dbo.Person Person2 WITH (NOLOCK) ON Interaction.PatientID = Person2.PersonID
					                                    AND Person2.CompanyID = @CompanyID
	                                    LEFT OUTER JOIN dbo.Person WITH (NOLOCK) ON Interaction.CompanyID = Person.CompanyID
					                                                    AND Interaction.CreatedBy = Person.PersonID	
	                                    WHERE TherapyDataRepository.CompanyID = @CompanyID
	                                    AND Interaction.CompanyID = @CompanyID
	                                    AND Interaction.PatientID = @PatientID
                                        AND Interaction.Deleted = 0";
                    using (ISqlCommandWrapper sqlCommandWrapper = DBEncore.CreateCommand(CommandType.Text, sSQLStatement))
                    {
                        // As in the 2.1 branch, only the patient is bound, and the company is
                        // worked out inside the SQL.
                        sqlCommandWrapper.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                        using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommandWrapper))
                        {
                            while (dataReader.Read())
                            {
                                // Each row repeats the same PatientGUID, as in the 2.1 branch.
                                therapyData.PatientGuid = Utility.GetSafeGuid(dataReader["PatientGUID"]);                                
                                DownloadDT download = new DownloadDT();
                                // CompressionTypeID replaces the 2.1 Compressed flag. Each row
                                // names its own algorithm, so rows stored with different
                                // compression can appear for the same patient.
                                Compression.CompressionTypes compressionType =
                                    (Compression.CompressionTypes)Utility.GetSafeInt(dataReader["CompressionTypeID"]);
                                // Rows stored as Invalid are rejected, as in the waveform
                                // populators, and a single Invalid row ends the whole patient's
                                // export through the catch below.
                                if (compressionType != Compression.CompressionTypes.Invalid)
                                {
                                    // The stored type is passed through unchanged, so it must be
                                    // one that Decompress accepts (Raw is copied as it is). Other
                                    // values fail inside Decompress and abort the patient.
                                    download.TherapyData = Compression.Compression.Decompress((byte[])dataReader["TherapyData"], compressionType);
                                }
                                else
                                {
                                    throw new DataAccessException("Invalid Compression type encountered while exporting PatientID: " + patientID);
                                }
                                download.Version = Utility.GetSafeInt(dataReader["Version"]);
                                download.SerialzedType = (Phil.StoredTherapyDataTypes)Utility.GetSafeInt(dataReader["SerializedType"]);
                                download.DeviceModel = Utility.GetSafeString(dataReader["UnitModel"]);
                                download.DeviceSerial = Utility.GetSafeString(dataReader["UnitSerial"]);
                                // Read from the column that only this query selects; the 2.1
                                // branch sets an empty string instead.
                                download.DeviceFirmwareVersion = Utility.GetSafeString(dataReader["DeviceFirmwareVersion"]);
                                download.TransportSource = MapTransportTypes(Utility.GetSafeInt(dataReader["DownloadSourceID"]));
                                download.PatientGuid = Utility.GetSafeGuid(dataReader["PatientGUID"]);
                                download.InteractionType2 = (Encore.DataContainers.InteractionTypes)Utility.GetSafeInt(dataReader["InteractionTypeID"]);
                                download.InteractionTime = Utility.GetSafeDateTime(dataReader["InteractionTime"]);
                                download.LastUpdate = Utility.GetSafeDateTime(dataReader["LastUpdateTime"]);
                                download.CreatedBy = Utility.GetSafeGuid(dataReader["CreatedByPersonGuid"]);
                                download.EntityId = Utility.GetSafeString(dataReader["InteractionGUID"]);
                                download.DownloadInteractionID = Utility.GetSafeInt(dataReader["InteractionID"]);
                                therapyData.Downloads.Add(download);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The message gives the actual major and minor version, since this branch
                    // covers every version from 2.2 upward. An Invalid compression row arrives
                    // here as the inner exception.
                    throw new DataAccessException("Unable to retrieve therapy downloads from DB version " + dbMajorVersion + "." + dbMinorVersion + " for patient :" + patientID, ex);
                }
                finally
                {
                    // Runs after the using blocks for success and failure alike, matching the 2.1
                    // branch.
                    DBEncore.Disconnect();
                }
            }
            else
                throw new DataAccessException("Incompatible database version for compliance export, DB Version: " + dbMajorVersion + "." + dbMinorVersion);

            // Reached only from the two supported branches. An unsupported version throws from the
            // else above, outside both try blocks, so its DataAccessException reaches the caller
            // unwrapped.
            return therapyData;
        }
        #endregion
    }
}
