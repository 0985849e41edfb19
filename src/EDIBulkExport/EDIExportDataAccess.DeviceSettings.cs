/*
 * Loads prescription setting values for export from the decimal, integer and string setting tables
 * and groups them in memory. Each method sends one SQL batch that copies the three value kinds
 * into a table variable with a SQL_VARIANT value column, limited to non-deleted interactions of
 * one company, and then reads the combined rows back in a fixed order. Each row becomes a data
 * object through PopulateDeviceSetting or PopulateDeviceSetting21 and is added to a dictionary of
 * lists. The two GetDeviceSettings overloads key that dictionary by PrescriptionSettingsID and
 * reach values through the PrescriptionSettings table, while GetDeviceSettings21 keys it by
 * prescription ID and joins the value tables straight to Prescriptions. A failure inside the try
 * block is rethrown as a DataAccessException that names the company.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Encore.DAL.Interface.EPBulkExport;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.DataContainers.Security;
using Encore.EDI.DataContainers.EDIClient;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region Device Prescription Settings; old 3rd gen devices
        /// <summary>
        /// Reads every prescription setting for all patients of the given company, with no patient
        /// filter, and returns the settings grouped by PrescriptionSettingsID. Unlike the
        /// patient-list overload, the company comes from the argument rather than the current
        /// thread identity. The DataType column is a fixed label for each value table ('Float',
        /// 'Integer' or 'String') rather than the definition's own DataType.
        /// </summary>
        private IDictionary<int, IList<DeviceSettingsData3DT>> GetDeviceSettings(int companyID)
        {
            // Created before the try block, so the method returns an empty dictionary, not null,
            // when the query yields no rows.
            IDictionary<int, IList<DeviceSettingsData3DT>> deviceSettings = new Dictionary<int, IList<DeviceSettingsData3DT>>();

            try
            {

                // The batch stages rows in a table variable so the three differently typed value
                // tables can share one result set, and SQL_VARIANT keeps each value's base type.
                // Each INSERT joins the value row to its definition (for SettingCode), then to
                // PrescriptionSettings, Prescriptions and Interaction, with the Deleted = 0 and
                // CompanyID filters inside the join condition. The inner joins drop any value that
                // lacks the full chain. NOLOCK reads take no shared locks, so rows from
                // uncommitted transactions can appear. The final ORDER BY fixes the order in which
                // rows reach the grouping loop.
                string sqlQuery = @"DECLARE @settings TABLE
                                (
	                             PatientID INT,
                                 SettingCode NVARCHAR(50),
                                 PrescriptionSettingsID INT,
                                 [Value] SQL_VARIANT,
                                 DataType NVARCHAR(20)
                                )

                            --Get Decimals
                            INSERT INTO @settings
                                    (
		                             PatientID,
                                     SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsDefinition.SettingCode,
                                            dbo.PrescriptionSettingsDecimal.PrescriptionSettingsID,
                                            dbo.PrescriptionSettingsDecimal.[Value],
				                            'Float' AS SettingType
                                    FROM    dbo.PrescriptionSettingsDecimal WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.PrescriptionSettings WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionSettingsID = PrescriptionSettingsDecimal.PrescriptionSettingsID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID

                        -- Get Integers
                            INSERT INTO @settings
                                    (
                                     PatientID,
                                     SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
                                            dbo.PrescriptionSettingsDefinition.SettingCode,
                                            dbo.PrescriptionSettingsInt.PrescriptionSettingsID,
                                            dbo.PrescriptionSettingsInt.[Value],
				                            'Integer' AS SettingType
                                    FROM    dbo.PrescriptionSettingsInt WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.PrescriptionSettings WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionSettingsID = PrescriptionSettingsInt.PrescriptionSettingsID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID

                        -- Get Strings
                              INSERT INTO @settings
                                    (			 
                                     PatientID,
                                     SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsDefinition.SettingCode,
                                            dbo.PrescriptionSettingsString.PrescriptionSettingsID,
                                            dbo.PrescriptionSettingsString.[Value],
                                            'String' AS SettingType
                                    FROM    dbo.PrescriptionSettingsString WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.PrescriptionSettings WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionSettingsID = PrescriptionSettingsString.PrescriptionSettingsID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID

                        -- Get aggregated dataset
                            SELECT   PatientID,
		                             SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                            FROM    @settings
                            ORDER BY PatientID,
		                             SettingCode,
		                             PrescriptionSettingsID,
		                             DataType";

                // The command text is the whole batch, so the table variable exists only for this
                // one execution and needs no cleanup.
                ISqlCommandWrapper sqlCmdWrapper = DBEncore.CreateCommand(CommandType.Text, sqlQuery);
                // This is the only parameter. All three INSERTs use @CompanyID, so one value
                // scopes the whole result.
                sqlCmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                // The reader is disposed at the end of this using block, before the command
                // wrapper is disposed below.
                using (IDataReader reader = DBEncore.GetDataReader(sqlCmdWrapper))
                {
                    // Rows arrive ordered by PatientID, SettingCode, PrescriptionSettingsID and
                    // DataType, and each list keeps that arrival order.
                    while (reader.Read())
                    {
                        // populate device setting
                        DeviceSettingsData3DT deviceSetting = PopulateDeviceSetting(reader);

                        // build device setting collection
                        IList<DeviceSettingsData3DT> existingDeviceSettings;
                        // Groups rows by PrescriptionSettingsID. For example, rows with IDs 7, 7
                        // and 9 give key 7 with two settings and key 9 with one.
                        bool exists = deviceSettings.TryGetValue(deviceSetting.PrescriptionSettingsID, out existingDeviceSettings);

                        if (exists)
                        {
                            // Appends through the indexer. existingDeviceSettings already refers
                            // to the same list, so either reference adds to the stored list.
                            deviceSettings[deviceSetting.PrescriptionSettingsID].Add(deviceSetting);
                        }
                        else
                        {
                            // This is the first row for this ID, so a new one-element list is
                            // stored. Later rows with the same ID take the branch above.
                            existingDeviceSettings = new List<DeviceSettingsData3DT>();
                            existingDeviceSettings.Add(deviceSetting);

                            // Add cannot meet a duplicate key here because TryGetValue has just
                            // reported the key absent.
                            deviceSettings.Add(deviceSetting.PrescriptionSettingsID, existingDeviceSettings);
                        }
                    }
                }

                // Runs only when the read loop completes. On an exception, control goes straight
                // to the catch block.
                sqlCmdWrapper.Dispose();
            }
            catch (System.Exception e)
            {
                // Any failure, including command creation and row mapping in
                // PopulateDeviceSetting, is wrapped. The message carries the company ID, and the
                // original exception becomes the inner exception.
                throw new Encore.Exception.DataAccessException("Unable to retireve device prescription settings information for all patients in company :" + companyID, e);
            }

            // Reached only on success. Each key maps to every value row read for that prescription
            // setting ID.
            return deviceSettings;
        }

        /// <summary>
        /// Uses the same grouping as the company overload, but keeps only the given patient IDs and
        /// the company of the identity on the current thread. The ID list is sent as a table-valued
        /// parameter. DataType comes from each PrescriptionSettingsDefinition row instead of a
        /// fixed label. An empty ID list joins to nothing, so the result is an empty dictionary.
        /// </summary>
        private IDictionary<int, IList<DeviceSettingsData3DT>> GetDeviceSettings(IList<int> patientIDS)
        {
            IDictionary<int, IList<DeviceSettingsData3DT>> deviceSettings = new Dictionary<int, IList<DeviceSettingsData3DT>>();
            // Starts at -1 so the error message still has a value when the failure comes before
            // the company is read from the identity.
            int companyId = -1;
            try
            {
                // Same staging batch as the company overload, plus an inner join in each INSERT to
                // the @PatientIDs table on Interaction.PatientID. Only settings of listed patients
                // in this company are kept, so a listed patient whose interactions belong to
                // another company yields no rows.
                string sqlQuery = @" DECLARE @settings TABLE
                                (
	                             PatientID INT,
                                 SettingCode NVARCHAR(50),
                                 PrescriptionSettingsID INT,
                                 [Value] SQL_VARIANT,
                                 DataType NVARCHAR(20)
                                )

                        --Get Decimals
                            INSERT INTO @settings
                                    (
		                             PatientID,
                                     SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsDefinition.SettingCode,
                                            dbo.PrescriptionSettingsDecimal.PrescriptionSettingsID,
                                            dbo.PrescriptionSettingsDecimal.[Value],
				                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsDecimal WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.PrescriptionSettings WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionSettingsID = PrescriptionSettingsDecimal.PrescriptionSettingsID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID
                                            INNER JOIN @PatientIDs patientIDtable
					                            ON patientIDtable.ID = Interaction.PatientID

                        -- Get Integers
                            INSERT INTO @settings
                                    (
                                     PatientID,
                                     SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
                                            dbo.PrescriptionSettingsDefinition.SettingCode,
                                            dbo.PrescriptionSettingsInt.PrescriptionSettingsID,
                                            dbo.PrescriptionSettingsInt.[Value],
				                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsInt WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.PrescriptionSettings WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionSettingsID = PrescriptionSettingsInt.PrescriptionSettingsID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID
                                            INNER JOIN @PatientIDs patientIDtable
					                            ON patientIDtable.ID = Interaction.PatientID

                        -- Get Strings
                              INSERT INTO @settings
                                    (			 
                                     PatientID,
                                     SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                                    )
                                    SELECT  dbo.Interaction.PatientID,
				                            dbo.PrescriptionSettingsDefinition.SettingCode,
                                            dbo.PrescriptionSettingsString.PrescriptionSettingsID,
                                            dbo.PrescriptionSettingsString.[Value],
                                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsString WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.PrescriptionSettings WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionSettingsID = PrescriptionSettingsString.PrescriptionSettingsID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettings.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID
                                            INNER JOIN @PatientIDs patientIDtable
					                            ON patientIDtable.ID = Interaction.PatientID

                        -- Get aggregated dataset
                            SELECT   PatientID,
		                             SettingCode,
                                     PrescriptionSettingsID,
                                     [Value],
                                     DataType
                            FROM    @settings
                            ORDER BY PatientID,
		                             SettingCode,
		                             PrescriptionSettingsID,
		                             DataType";

                // The cast uses 'as', so an identity that is not an EncoreIdentity gives null and
                // the property read throws. The catch block then wraps that exception with
                // companyId still -1.
                companyId = (Thread.CurrentPrincipal.Identity as EncoreIdentity).CompanyId;

                // Converts the ID list to a DataTable with an ID column, which is the shape passed
                // for the dbo.GenIDs table type below.
                DataTable patientIDsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                // Here the command wrapper sits in a using block, so it is disposed on both normal
                // exit and exception.
                using (ISqlCommandWrapper sqlCmdWrapper = DBEncore.CreateCommand(CommandType.Text, sqlQuery))
                {
                    sqlCmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    // This is a table-valued parameter. The type name must match the user-defined
                    // table type dbo.GenIDs in the database, and the DataTable's column must fit
                    // that type, because the batch joins on patientIDtable.ID.
                    sqlCmdWrapper.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDsTable);

                    // Rows are read and grouped the same way as in the company overload.
                    using (IDataReader reader = DBEncore.GetDataReader(sqlCmdWrapper))
                    {
                        while (reader.Read())
                        {
                            // populate device setting
                            DeviceSettingsData3DT deviceSetting = PopulateDeviceSetting(reader);

                            // build device setting collection
                            IList<DeviceSettingsData3DT> existingDeviceSettings;
                            // The key is PrescriptionSettingsID. For example, rows 12, 12 and 15
                            // give one list of two settings and one list of one.
                            bool exists = deviceSettings.TryGetValue(deviceSetting.PrescriptionSettingsID, out existingDeviceSettings);
                            if (exists)
                            {
                                deviceSettings[deviceSetting.PrescriptionSettingsID].Add(deviceSetting);
                            }
                            else
                            {
                                existingDeviceSettings = new List<DeviceSettingsData3DT>();
                                existingDeviceSettings.Add(deviceSetting);

                                deviceSettings.Add(deviceSetting.PrescriptionSettingsID, existingDeviceSettings);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The message carries companyId, which is still -1 if the identity could not be
                // read.
                throw new Encore.Exception.DataAccessException("Unable to retireve device prescription settings information for a list of patients in company :" + companyId, e);
            }
            // Empty when no listed patient has settings in the company.
            return deviceSettings;
        }
        #endregion

        #region Device Prescription Settings; new 2nd gen devices
        /// <summary>
        /// Reads settings for the listed patients of the current identity's company, using the
        /// layout where value rows carry PrescriptionID directly. The value tables join straight to
        /// Prescriptions, with no PrescriptionSettings table in between. PopulateDeviceSetting21
        /// maps each row, and rows are grouped by prescription ID, so each key holds every setting
        /// of one prescription. This method also disconnects DBEncore in its finally block, after
        /// success or failure.
        /// </summary>
        private IDictionary<int, IList<DeviceSettingsData2DT>> GetDeviceSettings21(IList<int> patientIDS)
        {
            IDictionary<int, IList<DeviceSettingsData2DT>> deviceSettings = new Dictionary<int, IList<DeviceSettingsData2DT>>();
            // A value of -1 marks a failure that happened before the company was read.
            int companyId = -1;
            try
            {
                // Selects PrescriptionSettingsDefinitionID instead of SettingCode, and
                // PrescriptionID instead of PrescriptionSettingsID. The definition join is kept to
                // read DataType and to drop values whose definition row is missing. The ORDER BY
                // on PatientID, definition ID, PrescriptionID and DataType sets the order inside
                // each prescription's list.
                string sqlQuery = @" DECLARE @settings TABLE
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
				                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsDecimal WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsDecimal.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID
                                            INNER JOIN @PatientIDs patientIDtable
					                            ON patientIDtable.ID = Interaction.PatientID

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
				                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsInt WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsInt.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID
                                            INNER JOIN @PatientIDs patientIDtable
					                            ON patientIDtable.ID = Interaction.PatientID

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
                                            dbo.PrescriptionSettingsDefinition.DataType
                                    FROM    dbo.PrescriptionSettingsString WITH (NOLOCK)
                                            INNER JOIN dbo.PrescriptionSettingsDefinition WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString.PrescriptionSettingsDefinitionID = dbo.PrescriptionSettingsDefinition.PrescriptionSettingsDefinitionID
                                            INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                                 ON dbo.PrescriptionSettingsString.PrescriptionID = dbo.Prescriptions.PrescriptionID
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                 ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                                 AND dbo.Interaction.Deleted = 0
                                                 AND dbo.Interaction.CompanyID = @CompanyID
                                            INNER JOIN @PatientIDs patientIDtable
					                            ON patientIDtable.ID = Interaction.PatientID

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

                // Same identity lookup as the patient-list overload. An identity that is not an
                // EncoreIdentity makes it throw into the catch block, with companyId left at -1.
                companyId = (Thread.CurrentPrincipal.Identity as EncoreIdentity).CompanyId;

                DataTable patientIDsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                using (ISqlCommandWrapper sqlCmdWrapper = DBEncore.CreateCommand(CommandType.Text, sqlQuery))
                {
                    sqlCmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    // Uses the same dbo.GenIDs table-valued parameter. Every INSERT joins to it,
                    // so an empty list returns no rows.
                    sqlCmdWrapper.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDsTable);

                    using (IDataReader reader = DBEncore.GetDataReader(sqlCmdWrapper))
                    {
                        // Each row becomes a DeviceSettingsData2DT and is appended to its
                        // prescription's list.
                        while (reader.Read())
                        {
                            // populate device setting
                            DeviceSettingsData2DT deviceSetting = PopulateDeviceSetting21(reader);

                            // build device setting collection
                            IList<DeviceSettingsData2DT> existingDeviceSettings;
                            // The key is PrescriptionId. For example, rows for prescriptions 30,
                            // 30 and 31 give key 30 with two settings and key 31 with one. Inside
                            // a list, rows keep the ORDER BY order, so for one patient the
                            // settings run by definition ID.
                            bool exists = deviceSettings.TryGetValue(deviceSetting.PrescriptionId, out existingDeviceSettings);
                            if (exists)
                            {
                                // Appends to the list already stored under this prescription.
                                deviceSettings[deviceSetting.PrescriptionId].Add(deviceSetting);
                            }
                            else
                            {
                                // The first setting seen for this prescription starts a new list.
                                existingDeviceSettings = new List<DeviceSettingsData2DT>();
                                existingDeviceSettings.Add(deviceSetting);

                                deviceSettings.Add(deviceSetting.PrescriptionId, existingDeviceSettings);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Wraps any failure, including row mapping, with the company ID. The finally block
                // still runs after this throw.
                throw new Encore.Exception.DataAccessException("Unable to retireve device prescription settings information for a list of patients in company :" + companyId, e);
            }
            finally
            {
                // Runs after success or failure, including after the wrapped exception is thrown.
                // It disconnects DBEncore only after the reader and command have been disposed by
                // their using blocks.
                DBEncore.Disconnect();
            }
            // Returned after the finally block has run. The dictionary is empty when no rows
            // matched.
            return deviceSettings;
        }
        #endregion

    }
}
