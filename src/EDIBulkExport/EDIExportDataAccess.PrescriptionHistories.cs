/*
 * Reads prescription device settings and prescription history rows from SQL Server for the EDI
 * device export, and groups them into dictionaries of lists keyed on prescription ID. The settings
 * readers merge decimal, integer and string setting tables into one result set; one reads the
 * current tables for a company and the other reads the _Old tables for one patient. The history
 * readers cover a whole company, a list of patients, or one patient in the _Old tables. Every
 * method builds SQL text, binds its parameters on the shared DBEncore helper, and streams rows
 * through a data reader. Each row is turned into an item by PopulateDeviceSetting21 or
 * PopulatePrescriptionHistory and appended to the list for its PrescriptionId. Any failure is
 * rethrown as a DataAccessException that names the company or patient.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Encore.DI;
using Encore.DataContainers.Security;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.DAL.Interface.EPBulkExport;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region "Prescription Settings Information for only EDI export for devices"

        /// <summary>
        ///    This method fetches a collection of Device Settings corresponding to 
        ///    each prescription
        /// </summary>
        /// <param name="companyID">Owner company of data</param>
        /// <returns>List of PrescriptionSetting wrapped in DeviceSettingsData2DT Keyed on PrescriptionID</returns>
        private IDictionary<int, IList<DeviceSettingsData2DT>> GetDeviceSettings21(int companyID)
        {
            // The result always starts empty, so a company with no matching rows gets an empty
            // dictionary rather than null.
            IDictionary<int, IList<DeviceSettingsData2DT>> dic = new Dictionary<int, IList<DeviceSettingsData2DT>>();
            // Everything from building the command to grouping the rows is inside this try, so
            // errors from SQL or from PopulateDeviceSetting21 are all wrapped alike.
            try
            {
                // A table variable gathers the three typed setting tables into one stream with a
                // SQL_VARIANT Value column, so decimals, integers and strings share one column.
                // Each insert tags its rows with a fixed DataType label ('Float', 'Integer' or
                // 'String') instead of reading the definition's own type. Only interactions that
                // are not deleted and belong to @CompanyID are kept. NOLOCK reads uncommitted
                // rows. The final ORDER BY puts rows in PatientID, then definition ID, then
                // PrescriptionID order, and that is the order items land in each list.
                string setting = @"DECLARE @settings TABLE
                                (
	                             PatientID INT,
                                 PrescriptionSettingsDefinitionID INT,
                                 PrescriptionID INT,
                                 [Value] SQL_VARIANT,
                                 DataType NVARCHAR(20)
                                )

                            --Get Decimals
                            INSERT INTO @settings
                                    (
	                             PatientID,
                                     PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsDecimal.PrescriptionSettingsDefinitionID,
                                            dbo.PrescriptionSettingsDecimal.PrescriptionID,
                                            dbo.PrescriptionSettingsDecimal.[Value],
                                            --'Decimal' AS SettingType
				                            'Float' AS SettingType
                                    FROM    dbo.PrescriptionSettingsDecimal WITH (NOLOCK)
                                            JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID

                        -- Get Integers
                            INSERT INTO @settings
                                    (
                                     PatientID,
                                     PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
                                            dbo.PrescriptionSettingsInt.PrescriptionSettingsDefinitionID,
                                            dbo.PrescriptionSettingsInt.PrescriptionID,
                                            dbo.PrescriptionSettingsInt.[Value],
				                            'Integer' AS SettingType
                                            --'Int' AS SettingType
                                    FROM    dbo.PrescriptionSettingsInt WITH (NOLOCK)
                                            JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID

                        -- Get Strings
                              INSERT INTO @settings
                                    (			 
                                     PatientID,
                                     PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsString.PrescriptionSettingsDefinitionID,
                                            dbo.PrescriptionSettingsString.PrescriptionID,
                                            dbo.PrescriptionSettingsString.[Value],
                                            'String' AS SettingType
                                    FROM    dbo.PrescriptionSettingsString WITH (NOLOCK)
                                            JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID

                        -- Get aggregated dataset
                            SELECT   PatientID,
		                             PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                            FROM    @settings
                            ORDER BY PatientID,
		                             PrescriptionSettingsDefinitionID,
		                             PrescriptionID,
		                             DataType";

                // The command and the reader are both in using blocks, so they are disposed even
                // when a row fails to convert.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, setting))
                {
                    // @CompanyID is the only parameter in the batch and is used by all three
                    // inserts.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        // Rows are read forward once; the whole result set is grouped in memory
                        // before the method returns.
                        while (reader.Read())
                        {
                            // Each row is converted before grouping, because the dictionary key is
                            // the converted item's PrescriptionId and not a raw reader column.
                            DeviceSettingsData2DT ps = PopulateDeviceSetting21(reader);
                            IList<DeviceSettingsData2DT> data;
                            // TryGetValue tells whether this prescription already has a list; if
                            // it does, data holds that same list, so the indexer below appends to
                            // the stored list.
                            var success = dic.TryGetValue(ps.PrescriptionId, out data);
                            // Worked example: rows for prescriptions 7, 9, 7 give {7: [first,
                            // third], 9: [second]}; each list keeps the reader's order.
                            if (success)
                            {
                                dic[ps.PrescriptionId].Add(ps);
                            }
                            else
                            {
                                // The first row seen for a prescription starts a new list holding
                                // just that row; later rows for the same ID take the branch above.
                                data = new List<DeviceSettingsData2DT>();
                                data.Add(ps);
                                // Adding through ICollection<KeyValuePair> behaves like Add(key,
                                // value) and would throw on a duplicate key, which cannot happen
                                // here because the key was just found absent.
                                dic.Add(new KeyValuePair<int, IList<DeviceSettingsData2DT>>(ps.PrescriptionId, data));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The original exception is kept as the inner exception, and the message carries
                // the company ID so the failing export can be identified.
                throw new DataAccessException("Unable to retireve device prescription settings information for all patients in company :" + companyID, ex);
            }
            finally
            {
                // The finally block runs on success and after the catch rethrows, so
                // DBEncore.Disconnect is called on both paths.
                DBEncore.Disconnect();
            }
            // Returned only after the reader is fully consumed and Disconnect has run.
            return dic;
        }

        /// <summary>
        ///    This method fetches a collection of Device Settings corresponding to 
        ///    each prescription - For Data Driven Conversion
        /// </summary>
        /// <param name="patientID">Patient whose data is read</param>
        /// <returns>List of PrescriptionSetting wrapped in DeviceSettingsData2DT Keyed on PrescriptionID</returns>
        private IDictionary<int, IList<DeviceSettingsData2DT>> GetDeviceSettings_DataDrivenConversion(int patientID)
        {
            // An empty dictionary is returned when the patient has no settings in the _Old tables.
            IDictionary<int, IList<DeviceSettingsData2DT>> dic = new Dictionary<int, IList<DeviceSettingsData2DT>>();
            try
            {
                // Same merge as the company-wide query, but it reads the _Old setting and
                // prescription tables and filters on one @PatientID. Here DataType comes from
                // PrescriptionSettingsDefinition.DataType rather than a fixed label, so the labels
                // PopulateDeviceSetting21 sees can differ from the 'Float', 'Integer' and 'String'
                // values of the company-wide query.
                string setting = @" DECLARE @settings TABLE
                                (
	                             PatientID INT,
                                 PrescriptionSettingsDefinitionID INT,
                                 PrescriptionID INT,
                                 [Value] SQL_VARIANT,
                                 DataType NVARCHAR(20)
                                )

                        --Get Decimals
                            INSERT INTO @settings
                                    (
	                             PatientID,
                                     PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsDecimal_Old.PrescriptionSettingsDefinitionID,
                                            dbo.PrescriptionSettingsDecimal_Old.PrescriptionID,
                                            dbo.PrescriptionSettingsDecimal_Old.[Value],
				                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsDecimal_Old WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal_Old.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.Prescriptions_Old WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal_Old.PrescriptionID = dbo.Prescriptions_Old.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions_Old.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                    WHERE Interaction.PatientID = @PatientID

                        -- Get Integers
                            INSERT INTO @settings
                                    (
                                     PatientID,
                                     PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
                                            dbo.PrescriptionSettingsInt_Old.PrescriptionSettingsDefinitionID,
                                            dbo.PrescriptionSettingsInt_Old.PrescriptionID,
                                            dbo.PrescriptionSettingsInt_Old.[Value],
				                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsInt_Old WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt_Old.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.Prescriptions_Old WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt_Old.PrescriptionID = dbo.Prescriptions_Old.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions_Old.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                    WHERE Interaction.PatientID = @PatientID

                        -- Get Strings
                              INSERT INTO @settings
                                    (			 
                                     PatientID,
                                     PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsString_Old.PrescriptionSettingsDefinitionID,
                                            dbo.PrescriptionSettingsString_Old.PrescriptionID,
                                            dbo.PrescriptionSettingsString_Old.[Value],
                                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsString_Old WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString_Old.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.Prescriptions_Old WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString_Old.PrescriptionID = dbo.Prescriptions_Old.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions_Old.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                    WHERE Interaction.PatientID = @PatientID

                        -- Get aggregated dataset
                            SELECT   PatientID,
		                             PrescriptionSettingsDefinitionID,
                                     PrescriptionID,
                                     [Value],
                                     DataType
                            FROM    @settings
                            ORDER BY PatientID,
		                             PrescriptionSettingsDefinitionID,
		                             PrescriptionID,
		                             DataType";

                // The command text and disposal follow the same pattern as the company-wide
                // settings reader.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, setting))
                {
                    // @PatientID is used by all three inserts; there is no company filter in this
                    // batch.
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            // The same row converter as the company-wide settings query is used,
                            // so both queries must return the same five columns in the same names.
                            DeviceSettingsData2DT ps = PopulateDeviceSetting21(reader);
                            IList<DeviceSettingsData2DT> data;
                            // Grouping is identical to the company-wide reader: one list per
                            // PrescriptionId, appended in reader order.
                            var success = dic.TryGetValue(ps.PrescriptionId, out data);
                            if (success)
                            {
                                dic[ps.PrescriptionId].Add(ps);
                            }
                            else
                            {
                                // A new list is created only the first time a prescription ID
                                // appears.
                                data = new List<DeviceSettingsData2DT>();
                                data.Add(ps);
                                dic.Add(new KeyValuePair<int, IList<DeviceSettingsData2DT>>(ps.PrescriptionId, data));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message carries the patient ID, and the inner exception keeps the original
                // error.
                throw new DataAccessException("Unable to retireve device prescription settings information for a patient PatientID: " + patientID, ex);
            }
            // This method has no finally block and makes no Disconnect call of its own.
            return dic;
        }
        #endregion

        #region "Prescription History Information for only EDI export for devices"

        /// <summary>
        ///    This method fetches a collection of Device Prescription Histories corresponding to 
        ///    all patients of a particular company in EPR
        /// </summary>
        /// <param name="companyID">Owner company of data</param>
        /// <returns>List of PrescriptionSetting wrapped in PrescriptionHistoryDT Keyed on PrescriptionID</returns>
        private IDictionary<int, IList<PrescriptionHistoryDT>> GetDevicePrescriptionHistories(int companyID)
        {
            // Histories are grouped per prescription in the same way the settings are, so the two
            // dictionaries can be looked up with the same PrescriptionId.
            IDictionary<int, IList<PrescriptionHistoryDT>> dic = new Dictionary<int, IList<PrescriptionHistoryDT>>();
            try
            {
                // Declared outside the loop and reassigned on every row.
                PrescriptionHistoryDT ph;
                // Joins history rows to their prescription and its interaction, keeping
                // non-deleted interactions of @CompanyID. The ORDER BY sorts PrescriptionID
                // descending and then ActionDate descending. As a result, each prescription's list
                // starts with its latest action: entries dated the 5th and the 2nd arrive as [5th,
                // 2nd].
                const string sql = @"SELECT  dbo.Interaction.PatientID,
		                                      dbo.PrescriptionHistory.PrescriptionTypeID,
                                              dbo.PrescriptionHistory.PrescriptionID,
                                              dbo.PrescriptionHistory.ActionDate
                                    FROM    dbo.PrescriptionHistory WITH (NOLOCK)
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                ON dbo.Prescriptions.PrescriptionID = dbo.PrescriptionHistory.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                ON dbo.Interaction.InteractionID = dbo.Prescriptions.InteractionID
                                    WHERE     dbo.Interaction.CompanyID = @CompanyID
                                              AND dbo.Interaction.Deleted = 0
                                    ORDER BY dbo.Interaction.PatientID, dbo.PrescriptionHistory.PrescriptionID DESC, dbo.PrescriptionHistory.ActionDate DESC";

                // The command and the reader are disposed by using blocks before the finally block
                // disconnects.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // The company comes from the caller here, unlike the patient-list overload,
                    // which reads it from the current thread principal.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            // PopulatePrescriptionHistory reads the current row; the
                            // PrescriptionId it sets decides which list the item joins.
                            ph = PopulatePrescriptionHistory(reader);
                            IList<PrescriptionHistoryDT> data;
                            // If a list already exists for this prescription, the row is appended
                            // to it, which keeps the ActionDate-descending order within the list.
                            var success = dic.TryGetValue(ph.PrescriptionId, out data);
                            if (success)
                            {
                                dic[ph.PrescriptionId].Add(ph);
                            }
                            else
                            {
                                // The first history row for a prescription starts its list.
                                data = new List<PrescriptionHistoryDT>();
                                data.Add(ph);
                                dic.Add(new KeyValuePair<int, IList<PrescriptionHistoryDT>>(ph.PrescriptionId, data));
                            }

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one during row conversion, is rethrown with the company
                // ID and the original exception attached.
                throw new DataAccessException("Unable to retrieve Device Prescription Histories for all patients in the company : " + companyID, ex);
            }
            finally
            {
                // Runs whether the read succeeded or threw.
                DBEncore.Disconnect();
            }
            return dic;
        }

        /// <summary>
        /// Reads prescription histories for only the given patients, restricted to the company of
        /// the current thread's identity. The patient IDs are sent as a table-valued parameter and
        /// joined in SQL, so the ID list is not built into the SQL text. Rows are grouped per
        /// PrescriptionId, and any failure, including a principal that is not an EncoreIdentity, is
        /// rethrown as a DataAccessException.
        /// </summary>
        private IDictionary<int, IList<PrescriptionHistoryDT>> GetDevicePrescriptionHistories(IList<int> patientIDS)
        {
            IDictionary<int, IList<PrescriptionHistoryDT>> dic = new Dictionary<int, IList<PrescriptionHistoryDT>>();
            try
            {
                PrescriptionHistoryDT ph;
                // Utility.GetTableFromIDS turns the ID list into a DataTable; the query joins on
                // its ID column, so that column name must match the table type the parameter is
                // declared with.
                DataTable patientIDList = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                // The inner join to @PatientIDs keeps only rows whose PatientID is in the supplied
                // list; an empty list therefore yields no rows and an empty dictionary. The ORDER
                // BY stops at PrescriptionID, so the order of entries within one prescription's
                // list is not fixed by ActionDate as it is in the company-wide query.
                const string sql = @"SELECT  dbo.Interaction.PatientID,
			                        dbo.PrescriptionHistory.PrescriptionTypeID,
                                    dbo.PrescriptionHistory.PrescriptionID,
                                    dbo.PrescriptionHistory.ActionDate
                                    FROM dbo.PrescriptionHistory WITH (NOLOCK)
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                    ON dbo.Prescriptions.PrescriptionID = dbo.PrescriptionHistory.PrescriptionID
                                    INNER JOIN dbo.Interaction WITH (NOLOCK)
                                    ON dbo.Interaction.InteractionID = dbo.Prescriptions.InteractionID
					                    AND dbo.Interaction.CompanyID = @CompanyID
					                    AND dbo.Interaction.Deleted = 0
                                    INNER JOIN @PatientIDs patientIDtable
						                    ON patientIDtable.ID = Interaction.PatientID
                                    ORDER BY dbo.Interaction.PatientID, 
			                                 dbo.PrescriptionHistory.PrescriptionID DESC";

                // The cast requires the current principal's identity to be an EncoreIdentity;
                // otherwise the cast throws inside the try and surfaces as a DataAccessException.
                int companyID = ((EncoreIdentity)Thread.CurrentPrincipal.Identity).CompanyId;
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The DataTable is passed as a structured parameter of the SQL Server table
                    // type dbo.GenIDs named here.
                    cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDList);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            // Rows are converted with the same PopulatePrescriptionHistory as the
                            // company-wide overload, so both queries return the same four columns.
                            ph = PopulatePrescriptionHistory(reader);
                            IList<PrescriptionHistoryDT> data;
                            // Grouping follows the same pattern: append to an existing list or
                            // start a new one.
                            var success = dic.TryGetValue(ph.PrescriptionId, out data);
                            if (success)
                            {
                                dic[ph.PrescriptionId].Add(ph);
                            }
                            else
                            {
                                // A list is created only for the first row of each prescription.
                                data = new List<PrescriptionHistoryDT>();
                                data.Add(ph);
                                dic.Add(new KeyValuePair<int, IList<PrescriptionHistoryDT>>(ph.PrescriptionId, data));
                            }

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message uses base.CompanyID, which is a separate value from the companyID
                // read from the thread principal for the query.
                throw new DataAccessException("Unable to retrieve Device Prescription Histories for all patients in the company : " + base.CompanyID, ex);
            }
            finally
            {
                // Called in finally, so it runs after both success and failure.
                this.DBEncore.Disconnect();
            }
            return dic;
        }

        /// <summary>
        ///    This method fetches a collection of Device Prescription Histories corresponding to 
        ///    for migration of data to new structure using DataDrivenConversion
        /// </summary>
        /// <param name="patientID">Patient whose data is read</param>
        /// <returns>List of PrescriptionSetting wrapped in PrescriptionHistoryDT Keyed on PrescriptionID</returns>
        private IDictionary<int, IList<PrescriptionHistoryDT>> GetDevicePrescriptionHistories_DataDrivenConversion(int patientID)
        {
            // An empty dictionary is returned when the patient has no history in the _Old tables.
            IDictionary<int, IList<PrescriptionHistoryDT>> dic = new Dictionary<int, IList<PrescriptionHistoryDT>>();
            try
            {
                PrescriptionHistoryDT ph;
                // Reads from the _Old history and prescription tables for one @PatientID and drops
                // deleted interactions; Deleted = 0 appears both in the join and in the WHERE,
                // with the same effect. There is no company filter. Ordering is by PrescriptionID
                // descending only, so the order within each prescription's list is not set by
                // ActionDate.
                const string sql = @"SELECT  dbo.Interaction.PatientID,
			                        dbo.PrescriptionHistory_Old.PrescriptionTypeID,
                                    dbo.PrescriptionHistory_Old.PrescriptionID,
                                    dbo.PrescriptionHistory_Old.ActionDate
                                    FROM dbo.PrescriptionHistory_Old WITH (NOLOCK)
                                            JOIN dbo.Prescriptions_Old WITH (NOLOCK)
                                    ON dbo.Prescriptions_Old.PrescriptionID = dbo.PrescriptionHistory_Old.PrescriptionID
                                    INNER JOIN dbo.Interaction WITH (NOLOCK)
                                    ON dbo.Interaction.InteractionID = dbo.Prescriptions_Old.InteractionID
					                    AND dbo.Interaction.Deleted = 0
                                    WHERE dbo.Interaction.PatientID = @PatientID  AND dbo.Interaction.Deleted = 0
                                    ORDER BY dbo.Interaction.PatientID, 
			                                 dbo.PrescriptionHistory_Old.PrescriptionID DESC";

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // @PatientID is the only parameter this query uses.
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            // PopulatePrescriptionHistory is shared with the current-table
                            // readers, so the _Old query returns the same column names.
                            ph = PopulatePrescriptionHistory(reader);
                            IList<PrescriptionHistoryDT> data;
                            // Each row joins the list for its PrescriptionId, in reader order.
                            var success = dic.TryGetValue(ph.PrescriptionId, out data);
                            if (success)
                            {
                                dic[ph.PrescriptionId].Add(ph);
                            }
                            else
                            {
                                // The first history row for a prescription starts its list.
                                data = new List<PrescriptionHistoryDT>();
                                data.Add(ph);
                                dic.Add(new KeyValuePair<int, IList<PrescriptionHistoryDT>>(ph.PrescriptionId, data));
                            }

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The original exception is kept as the inner exception, with the patient ID in
                // the message.
                throw new DataAccessException("Unable to retrieve Device Prescription Histories for patientID: " + patientID, ex);
            }
            // Like the _Old settings reader, this method has no finally block and makes no
            // Disconnect call of its own.
            return dic;
        }
        #endregion

    }
}
