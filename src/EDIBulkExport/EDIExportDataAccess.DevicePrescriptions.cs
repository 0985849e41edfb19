/*
 * Loads device prescriptions for a set of patients and attaches each prescription's related
 * history and settings records. GetDevicePrescriptions picks a query by database version and reads
 * base prescription rows for the caller's company, restricted to the given patient IDs. It then
 * hands the patient-keyed dictionary to a BuildDevicePrescriptions overload, which loads lookup
 * dictionaries and attaches their lists to each prescription object in place. A separate
 * single-patient path reads Prescriptions_Old for data driven conversion and follows the same
 * load-then-build order. Failures during the base reads are rethrown as DataAccessException.
 */
using System.Threading;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Encore.SqlServer.Contract;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.DataContainers.Security;
using System.Linq;
using Encore.Exception;
using Encore.Utilities;
using Encore.Logger;
using Encore.DAL.Interface.EPBulkExport;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Returns a dictionary keyed by patient ID whose values are prescription interactions.
        /// Versions 2.1 to 2.3 yield DevicePrescription2DT objects built by the "21" helpers, and
        /// 2.4 and later yield DevicePrescription3DT objects built by the newer helpers. The base
        /// rows are read first, and the related detail is merged in afterwards outside the try
        /// block.
        /// </summary>
        public IDictionary<int, IList<InteractionBaseDT>> GetDevicePrescriptions(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion)
        {
            // create a dictionary of <patientID, IList<InteractionBaseDTT>>
            IDictionary<int, IList<InteractionBaseDT>> composedPrescriptionsDictionary = new Dictionary<int, IList<InteractionBaseDT>>();
            // Starts at 0 so the error message still has a value if reading the identity fails
            // before the real company ID is assigned.
            int companyID = 0;
            // populate it only with base prescription information
            if (dbMajorVersion == 2 &&(dbMinorVersion >= 1 
                && dbMinorVersion <= 3))  // SQL 2.1-2.3 version - data driven conversion data was in separate tables
            {
                // Branch taken only for 2.1, 2.2 and 2.3. For example, 2.3 lands here, while 2.4
                // falls through to the next test.
                try
                {
                    // to return interactions for all the patiends add to the PatientIDs table
                    // to return interactions for a single patient use the first PatientID element - unpredictable results if that element is null
                    const string getSelectInteractionDetailsQueryStr = @"SELECT	Interaction.PatientID,
		                            Interaction.InteractionGUID,
		                            Interaction.InteractionTypeID,
		                            Interaction.InteractionTime,
		                            Interaction.LastUpdateTime,
		                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
		                            Devices.DeviceID,
		                            Prescriptions.UnitModeID,	
		                            Prescriptions.Comments,		
		                            PrescribedByPersonGuid = (Select Person2.PersonGUID FROM Person Person2 WHERE Person2.PersonID = Prescriptions.PrescribedBy),
		                            Prescriptions.PrescriptionID,
		                            Prescriptions.SerialNumber,
		                            Prescriptions.UnitModelNumber,
		                            Prescriptions.Deleted,
		                            Prescriptions.CheckSum
	                            FROM    Prescriptions WITH (NOLOCK)
			                            INNER JOIN Interaction WITH (NOLOCK) ON Prescriptions.CompanyID = Interaction.CompanyID
								                                          AND Prescriptions.InteractionID = Interaction.InteractionID
			                            INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
			                            INNER JOIN Person WITH (NOLOCK) ON Person.CompanyID = Interaction.CompanyID
										                         AND Person.PersonID = Interaction.PatientID
			                            INNER JOIN Devices WITH (NOLOCK) ON Prescriptions.DeviceID = Devices.DeviceID
	                            WHERE   Interaction.CompanyID = @CompanyID
	                            ORDER BY Interaction.InteractionTime DESC,
			                            Interaction.InteractionID DESC";
                    // The company filter comes from the current thread's principal. If its
                    // Identity is not an EncoreIdentity, the cast throws, and the catch wraps the
                    // error with company ID 0.
                    companyID = ((EncoreIdentity)Thread.CurrentPrincipal.Identity).CompanyId;

                    // The patient IDs go in as a table-valued parameter, and the query inner-joins
                    // on its ID column. An empty list therefore returns no rows, and the
                    // dictionary has only what PopulateBaseDevicePrescriptions21 builds from an
                    // empty reader.
                    DataTable PatientIdsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                    using (ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand(System.Data.CommandType.Text, getSelectInteractionDetailsQueryStr))
                    {
                        sqlCommand.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyID);
                        // Passed as the user-defined table type dbo.GenIDs, so the DataTable's
                        // columns must match that type for the call to succeed.
                        sqlCommand.AddInParameter("@PatientIDs", "dbo.GenIDs", PatientIdsTable);
                        using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommand))
                        {
                            // The reader yields rows newest first, ordered by InteractionTime and
                            // then by InteractionID to break ties. The 2.1 populate method matches
                            // this query's column set, which includes DeviceID and UnitModeID.
                            composedPrescriptionsDictionary = PopulateBaseDevicePrescriptions21(dataReader);
                        }
                    }
                }
                catch (System.Exception dbException)
                {
                    // Only errors from the identity read, command setup and base read are wrapped
                    // here. BuildDevicePrescriptions21 runs after the catch, so its exceptions
                    // propagate as thrown by its helpers.
                    throw new DataAccessException(
                        "Unable to retireve base prescription information for a list of patients in company :" + companyID, dbException);
                }
                // build out the device prescriptions from the available data
                BuildDevicePrescriptions21(ref composedPrescriptionsDictionary, patientIDS);
            }
            else if (dbMajorVersion == 2 && dbMinorVersion >= 4 || dbMajorVersion > 2)  // SQL 2.4 and >= version - data driven conversion table removed
            {
                // Operator precedence makes the test (major == 2 && minor >= 4) || major > 2. For
                // example, 3.0 lands here because the major version alone is above 2.
                try
                {
                    // to return interactions for all the patiends add to the PatientIDs table
                    // to return interactions for a single patient use the first PatientID element - unpredictable results if that element is null
                    const string getSelectInteractionDetailsQueryStr = @"SELECT Interaction.PatientID,
		                            Interaction.InteractionGUID,
		                            Interaction.InteractionTypeID,
		                            Interaction.InteractionTime,
		                            Interaction.LastUpdateTime,
		                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
		                            Devices.DeviceCode,
		                            Prescriptions.Comments,		
		                            PrescribedByPersonGuid = (Select Person2.PersonGUID FROM Person Person2 WHERE Person2.PersonID = Prescriptions.PrescribedBy),
		                            Prescriptions.PrescriptionID,
		                            Prescriptions.SerialNumber,
		                            Prescriptions.UnitModelNumber,
		                            Prescriptions.Deleted,
		                            Prescriptions.CheckSum,
                                    CircuitType = CircuitTypes.Description,
                                    Prescriptions.PrescriptionStateID                                    
	                            FROM    Prescriptions WITH (NOLOCK)
			                            INNER JOIN Interaction WITH (NOLOCK) ON Prescriptions.CompanyID = Interaction.CompanyID
								                                          AND Prescriptions.InteractionID = Interaction.InteractionID
			                            INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
			                            INNER JOIN Person WITH (NOLOCK) ON Person.CompanyID = Interaction.CompanyID
										                         AND Person.PersonID = Interaction.PatientID
			                            INNER JOIN Devices WITH (NOLOCK) ON Prescriptions.DeviceID = Devices.DeviceID
                                        LEFT OUTER JOIN CircuitTypes WITH (NOLOCK) ON Prescriptions.CircuitTypeID = CircuitTypes.CircuitTypeID
	                            WHERE   Interaction.CompanyID = @CompanyID
	                            ORDER BY Interaction.InteractionTime DESC,
			                            Interaction.InteractionID DESC";
                    // Same identity cast as the older branch. A non-EncoreIdentity principal
                    // throws and is wrapped with company ID 0.
                    companyID = ((EncoreIdentity)Thread.CurrentPrincipal.Identity).CompanyId;

                    // Built the same way as in the older branch, and joined on the ID column of
                    // the table parameter.
                    DataTable PatientIdsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                    // Unlike the older query, this one selects DeviceCode instead of DeviceID and
                    // no longer reads UnitModeID. It adds CircuitType and PrescriptionStateID. The
                    // LEFT OUTER JOIN keeps prescriptions that have no circuit type, with
                    // CircuitType returned as NULL.
                    using (ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand(System.Data.CommandType.Text, getSelectInteractionDetailsQueryStr))
                    {
                        sqlCommand.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyID);
                        sqlCommand.AddInParameter("@PatientIDs", "dbo.GenIDs", PatientIdsTable);
                        using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommand))
                        {
                            // Uses the non-21 populate method, which must match this query's
                            // column set. The build step that follows casts each value it produces
                            // to DevicePrescription3DT.
                            composedPrescriptionsDictionary = PopulateBaseDevicePrescriptions(dataReader);
                        }
                    }
                }
                catch (System.Exception dbException)
                {
                    throw new DataAccessException(
                        "Unable to retireve base prescription information for a list of patients in company :" + companyID, dbException);
                }
                // build out the device prescriptions from the available data
                BuildDevicePrescriptions(ref composedPrescriptionsDictionary, patientIDS);
            }
            else
            {
                // Any version outside both ranges, such as 2.0 or any 1.x, is rejected. This throw
                // is outside any try block, so it reaches the caller unwrapped.
                throw new DataAccessException("Unsupported database version: " + dbMajorVersion + "." + dbMinorVersion);
            }


            // On success, every patient entry has had its prescriptions enriched in place by the
            // build step.
            return composedPrescriptionsDictionary;
        }

        /// <summary>
        ///  Get prescriptions and associated setting information for a selected PatientID  -- For data driven conversion path only
        /// </summary>
        /// <param name="patientID">[IN] the patient whose prescriptions are returned</param>
        /// <returns>IDictionary with patientID and prescription data</returns>
        public IDictionary<int, IList<InteractionBaseDT>> GetDevicePrescriptions_DataDrivenConversion(int patientID)
        {
            // create a dictionary of <patientID, IList<InteractionBaseDTT>>
            IDictionary<int, IList<InteractionBaseDT>> composedPrescriptionsDictionary = new Dictionary<int, IList<InteractionBaseDT>>();

            // populate it only with base prescription information
            try
            {
                // Reads the Prescriptions_Old table for one patient and skips interactions flagged
                // Deleted. There is no company filter, and rows come oldest first, unlike the
                // descending order of the version-based queries. The selected columns match the
                // 2.1 query, which lets the same populate method read them.
                const string getSelectInteractionDetailsQueryStr = @"SELECT Interaction.PatientID,
	                            Interaction.InteractionGUID,
	                            Interaction.InteractionTypeID,
	                            Interaction.InteractionTime,
	                            Interaction.LastUpdateTime,
	                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
	                            Devices.DeviceID,
	                            Prescriptions_Old.UnitModeID,	
	                            Prescriptions_Old.Comments,		
	                            PrescribedByPersonGuid = (Select Person2.PersonGUID FROM Person Person2 WHERE Person2.PersonID = Prescriptions_Old.PrescribedBy),
	                            Prescriptions_Old.PrescriptionID,
	                            Prescriptions_Old.SerialNumber,
	                            Prescriptions_Old.UnitModelNumber,
	                            Prescriptions_Old.Deleted,
	                            Prescriptions_Old.CheckSum
                            FROM    Prescriptions_Old WITH (NOLOCK)
		                            INNER JOIN Interaction WITH (NOLOCK) ON Prescriptions_Old.CompanyID = Interaction.CompanyID
										                          AND Prescriptions_Old.InteractionID = Interaction.InteractionID
		                            INNER JOIN Person WITH (NOLOCK) ON Person.CompanyID = Interaction.CompanyID
									                         AND Person.PersonID = Interaction.PatientID
		                            INNER JOIN Devices WITH (NOLOCK) ON Prescriptions_Old.DeviceID = Devices.DeviceID
                            WHERE   Interaction.PatientID = @PatientID  AND dbo.Interaction.Deleted = 0
                            ORDER BY Interaction.InteractionTime, Interaction.InteractionID";

                // No table parameter is needed here. The single patient ID is a scalar integer
                // parameter.
                using (ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand(System.Data.CommandType.Text, getSelectInteractionDetailsQueryStr))
                {
                    sqlCommand.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    using (IDataReader dataReader = DBEncore.GetDataReader(sqlCommand))
                    {
                        // Reuses the 2.1 populate method because the column names and order match
                        // the 2.1 query exactly.
                        composedPrescriptionsDictionary = PopulateBaseDevicePrescriptions21(dataReader);
                    }
                }
            }
            catch (System.Exception dbException)
            {
                // Only the base read is wrapped. The build step below runs after the catch and is
                // not covered.
                throw new DataAccessException(
                    "Unable to retrieve base prescription information for patientID:" + patientID, dbException);
            }

            // build out the device prescriptions from the available data
            BuildDevicePrescriptions_DataDrivenConversion(ref composedPrescriptionsDictionary, patientID);

            // Prescriptions come back with settings and histories attached by the data driven
            // conversion build step.
            return composedPrescriptionsDictionary;
        }

        /// <summary>
        /// Company-wide variant: it loads device settings, prescription histories and prescription
        /// settings for the given company, then delegates the merge. The three loads do not depend
        /// on each other. All three must finish before the merge, because it looks up every
        /// prescription in them.
        /// </summary>
        private void BuildDevicePrescriptions(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary, int companyID)
        {
            // get the available data
            IDictionary<int, IList<DeviceSettingsData3DT>> deviceSettingsDictionary = GetDeviceSettings(companyID);
            // Keyed by PrescriptionID, and read by the merge to fill each prescription's
            // PrescriptionHistories.
            IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary = GetDevicePrescriptionHistories(companyID);
            // Keyed by PrescriptionID. The GetPrescriptionSettings overload that takes a company
            // ID ignores its argument and reads the company from the current identity.
            IDictionary<int, IList<PrescriptionSettingsDataDT>> prescriptionSettingsDictionary = GetPrescriptionSettings(companyID);

            // The dictionary is mutated through the objects it holds. The ref parameter is passed
            // along, but the merge never replaces the dictionary reference.
            BuildDevicePrescriptions(ref devicePrescriptionDictionary, deviceSettingsDictionary, prescriptionHistoriesDictionary, prescriptionSettingsDictionary);
        }

        /// <summary>
        /// Patient-list variant used by the 2.4-and-later path of GetDevicePrescriptions. It loads
        /// the same three lookups, restricted to the given patients.
        /// </summary>
        private void BuildDevicePrescriptions(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary, IList<int> patientIDS)
        {
            // get the available data
            IDictionary<int, IList<DeviceSettingsData3DT>> deviceSettingsDictionary = GetDeviceSettings(patientIDS);
            // Keyed by PrescriptionID, and limited to the listed patients.
            IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary = GetDevicePrescriptionHistories(patientIDS);
            // Settings rows come back grouped by PrescriptionID and ordered by Rank within each
            // prescription.
            IDictionary<int, IList<PrescriptionSettingsDataDT>> prescriptionSettingsDictionary = GetPrescriptionSettings(patientIDS);

            // Same merge as the company-wide overload. Only the source of the lookup data differs.
            BuildDevicePrescriptions(ref devicePrescriptionDictionary, deviceSettingsDictionary, prescriptionHistoriesDictionary, prescriptionSettingsDictionary);
        }

        /// <summary>
        /// Two-level merge. Histories and prescription settings are looked up by PrescriptionID,
        /// and each setting's device settings are looked up by its PrescriptionSettingsID. Example:
        /// prescription 42 with settings whose PrescriptionSettingsIDs are 7 and 8 gets Settings
        /// set to that list, with DeviceSettings filled from keys 7 and 8.
        /// </summary>
        private void BuildDevicePrescriptions(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary, IDictionary<int, IList<DeviceSettingsData3DT>> deviceSettingsDictionary, IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary, IDictionary<int, IList<PrescriptionSettingsDataDT>> prescriptionSettingsDictionary)
        {
            // for each record in each patient, populate detail level prescription records with appropriate detail data
            foreach (var prescriptions in devicePrescriptionDictionary)
            {
                int intPatID = prescriptions.Key;
                IList<InteractionBaseDT> thisPatientInteractions = prescriptions.Value;
                foreach (InteractionBaseDT interaction in thisPatientInteractions)
                {
                    // Every interaction must be a DevicePrescription3DT. Any other runtime type
                    // makes this cast throw InvalidCastException, which stops the whole merge.
                    DevicePrescription3DT devicePrescription = (DevicePrescription3DT)interaction;

                    // get the devicePrescriptionHistories for each prescription
                    IList<PrescriptionHistoryDT> prescriptionHistories = new List<PrescriptionHistoryDT>();
                    // When the key is missing, TryGetValue sets the out variable to null,
                    // replacing the list created above. A prescription with no histories therefore
                    // gets null rather than an empty list.
                    prescriptionHistoriesDictionary.TryGetValue(devicePrescription.PrescriptionID, out prescriptionHistories);

                    // Assigned whether or not the lookup succeeded, so it overwrites any value
                    // already set on the prescription.
                    devicePrescription.PrescriptionHistories = prescriptionHistories;

                    // get the device Prescription Setting Data based on PrescriptionID
                    IList<PrescriptionSettingsDataDT> prescriptionSettings = new List<PrescriptionSettingsDataDT>();
                    // The result is kept so that Settings is changed only when a match exists.
                    // Otherwise the prescription keeps whatever Settings value it already had.
                    bool foundSettings = prescriptionSettingsDictionary.TryGetValue(devicePrescription.PrescriptionID, out prescriptionSettings);

                    // get the device setting data for each device prescription setting
                    if (foundSettings && prescriptionSettings != null)
                    {
                        // Each setting object is updated in place, and the same list instance is
                        // then assigned to the prescription.
                        foreach (PrescriptionSettingsDataDT prescriptionSetting in prescriptionSettings)
                        {
                            IList<DeviceSettingsData3DT> tempDeviceSettings = new List<DeviceSettingsData3DT>();
                            // Keyed by PrescriptionSettingsID, not PrescriptionID. A setting with
                            // no device rows gets DeviceSettings of null.
                            deviceSettingsDictionary.TryGetValue(prescriptionSetting.PrescriptionSettingsID, out tempDeviceSettings);
                            prescriptionSetting.DeviceSettings = tempDeviceSettings;
                        }
                        // Assigned only after every setting in the list has its device settings
                        // attached.
                        devicePrescription.Settings = prescriptionSettings;
                    }

                }
            }
        }

        /// <summary>
        /// Company-wide 2.1 variant. There is no separate prescription settings level here: device
        /// settings are keyed directly by PrescriptionID.
        /// </summary>
        private void BuildDevicePrescriptions21(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary, int companyID)
        {
            // get the available data
            IDictionary<int, IList<DeviceSettingsData2DT>> deviceSettingsDictionary = GetDeviceSettings21(companyID);
            // The same history loader as the 2.4 path, so histories share one shape across
            // versions.
            IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary = GetDevicePrescriptionHistories(companyID);

            // The 2.1 merge takes only two lookups because settings hang directly off the
            // prescription.
            BuildDevicePrescriptions21(ref devicePrescriptionDictionary, deviceSettingsDictionary, prescriptionHistoriesDictionary);

        }

        /// <summary>
        /// Patient-list 2.1 variant, called from the 2.1 to 2.3 branch of GetDevicePrescriptions.
        /// </summary>
        private void BuildDevicePrescriptions21(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary, IList<int> patientIDS)
        {
            // get the available data
            IDictionary<int, IList<DeviceSettingsData2DT>> deviceSettingsDictionary = GetDeviceSettings21(patientIDS);
            // Keyed by PrescriptionID, and limited to the listed patients.
            IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary = GetDevicePrescriptionHistories(patientIDS);

            // The device settings dictionary is passed as the parameter named
            // prescriptionSettingsDictionary. Both are keyed by PrescriptionID.
            BuildDevicePrescriptions21(ref devicePrescriptionDictionary, deviceSettingsDictionary, prescriptionHistoriesDictionary);
        }

        /// <summary>
        /// One-level merge: each prescription gets its histories and settings lists straight from
        /// lookups keyed by PrescriptionID.
        /// </summary>
        private void BuildDevicePrescriptions21(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary, IDictionary<int, IList<DeviceSettingsData2DT>> prescriptionSettingsDictionary, IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary)
        {
            // for each record in each patient, populate detail level prescription records with appropriate detail data
            foreach (var prescriptions in devicePrescriptionDictionary)
            {
                int intPatID = prescriptions.Key;
                IList<InteractionBaseDT> thisPatientInteractions = prescriptions.Value;
                foreach (InteractionBaseDT interaction in thisPatientInteractions)
                {
                    // Every interaction must be a DevicePrescription2DT, or the cast throws
                    // InvalidCastException.
                    DevicePrescription2DT devicePrescription = (DevicePrescription2DT)interaction;

                    // get the devicePrescriptionHistories for each prescription
                    IList<PrescriptionHistoryDT> prescriptionHistories = new List<PrescriptionHistoryDT>();
                    // On a miss, the out variable becomes null and the empty list above is
                    // discarded.
                    prescriptionHistoriesDictionary.TryGetValue(devicePrescription.PrescriptionID, out prescriptionHistories);

                    // get the device Prescription Setting Data based on PrescriptionID
                    IList<DeviceSettingsData2DT> prescriptionSettings = new List<DeviceSettingsData2DT>();
                    // Also keyed by PrescriptionID. On a miss, this is null as well.
                    prescriptionSettingsDictionary.TryGetValue(devicePrescription.PrescriptionID, out prescriptionSettings);

                    // Both properties are assigned unconditionally, so a prescription missing from
                    // either lookup ends up with null there.
                    devicePrescription.Settings = prescriptionSettings;
                    devicePrescription.PrescriptionHistories = prescriptionHistories;

                }
            }
        }

        /// <summary>
        /// Used for creating Device Prescriptions when using data driven conversions
        /// </summary>
        /// <param name="devicePrescriptionDictionary">The device prescription dictionary.</param>
        /// <param name="patientID">The patient ID.</param>
        private void BuildDevicePrescriptions_DataDrivenConversion(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary, int patientID)
        {
            // get the available data
            IDictionary<int, IList<DeviceSettingsData2DT>> deviceSettingsDictionary = GetDeviceSettings_DataDrivenConversion(patientID);
            IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary = GetDevicePrescriptionHistories_DataDrivenConversion(patientID);

            BuildDevicePrescriptions_DataDrivenConversion(ref devicePrescriptionDictionary, deviceSettingsDictionary, prescriptionHistoriesDictionary);

        }

        /// <summary>
        /// Same one-level merge as the 2.1 version. The difference is that a missing settings entry
        /// becomes an empty list rather than null.
        /// </summary>
        private void BuildDevicePrescriptions_DataDrivenConversion(ref IDictionary<int, IList<InteractionBaseDT>> devicePrescriptionDictionary,
            IDictionary<int, IList<DeviceSettingsData2DT>> prescriptionSettingsDictionary, 
            IDictionary<int, IList<PrescriptionHistoryDT>> prescriptionHistoriesDictionary)
        {
            // for each record in each patient, populate detail level prescription records with appropriate detail data
            foreach (var prescriptions in devicePrescriptionDictionary)
            {
                // Iterates every patient's list. Each element is cast below, so every value in
                // every list must be a DevicePrescription2DT.
                int intPatID = prescriptions.Key;
                IList<InteractionBaseDT> thisPatientInteractions = prescriptions.Value;
                foreach (InteractionBaseDT interaction in thisPatientInteractions)
                {
                    // The cast throws InvalidCastException for any other interaction type.
                    DevicePrescription2DT devicePrescription = (DevicePrescription2DT)interaction;

                    // get the devicePrescriptionHistories for each prescription
                    IList<PrescriptionHistoryDT> prescriptionHistories = new List<PrescriptionHistoryDT>();
                    // On a miss, prescriptionHistories becomes null, and the null check further
                    // down handles it.
                    prescriptionHistoriesDictionary.TryGetValue(devicePrescription.PrescriptionID, out prescriptionHistories);

                    // get the device Prescription Setting Data based on PrescriptionID
                    IList<DeviceSettingsData2DT> prescriptionSettings = new List<DeviceSettingsData2DT>();
                    // On a miss, prescriptionSettings becomes null, and the branch below
                    // substitutes an empty list.
                    prescriptionSettingsDictionary.TryGetValue(devicePrescription.PrescriptionID, out prescriptionSettings);
                    // Guarantees Settings is never null after this loop: for example, a
                    // prescription with no settings rows gets a list with zero items.
                    if (prescriptionSettings != null)
                    {
                        devicePrescription.Settings = prescriptionSettings;
                    }
                    else
                    {
                        devicePrescription.Settings = new List<DeviceSettingsData2DT>();
                    }
                    // Histories are assigned only when found. A prescription with no match keeps
                    // the PrescriptionHistories value it already had.
                    if (prescriptionHistories != null)
                    {
                        devicePrescription.PrescriptionHistories = prescriptionHistories;
                    }
                    else
                    {
                        prescriptionHistories = new List<PrescriptionHistoryDT>();
                    }

                }
            }
        }

        /// <summary>
        /// This function Gets all the the prescription settings based on the CompanyID in a dictionary.
        ///
        /// Return: Dictionary with PrescriptionID as the key, and a List of Prescription Settings for that PrescriptionID
        /// </summary>
        /// <param name="companyID">The carrier that we are querying on for this export</param>
        /// <returns></returns>
        private IDictionary<int, IList<PrescriptionSettingsDataDT>> GetPrescriptionSettings(int companyID)
        {
            // Starts empty so the method has a defined value on the success path, even though the
            // populate result replaces it.
            IDictionary<int, IList<PrescriptionSettingsDataDT>> prescriptionSettingsDictionary = new Dictionary<int, IList<PrescriptionSettingsDataDT>>();
            try
            {
                // Scoped by company through the Interaction join. Ordering by PrescriptionID and
                // then Rank gives rows grouped per prescription and rank-ordered within each
                // group.
                const string prescriptionSettingsQueryStr = @"SELECT PrescriptionSettings.PrescriptionID,
                                    PrescriptionSettings.Rank,
                                    PrescriptionSettings.PrescriptionSettingsID,
                                    UnitMode.Mode,
                                    UnitMode.Attribute
	                            FROM PrescriptionSettings WITH (NOLOCK)
                                        INNER JOIN Prescriptions WITH (NOLOCK) ON Prescriptions.PrescriptionID = PrescriptionSettings.PrescriptionID
			                            INNER JOIN Interaction WITH (NOLOCK) ON Prescriptions.CompanyID = Interaction.CompanyID
								                                          AND Prescriptions.InteractionID = Interaction.InteractionID
			                            INNER JOIN Person WITH (NOLOCK) ON Person.CompanyID = Interaction.CompanyID
										                         AND Person.PersonID = Interaction.PatientID
                                        INNER JOIN UnitMode WITH (NOLOCK) ON UnitMode.UnitModeID = PrescriptionSettings.UnitModeID
	                            WHERE   Interaction.CompanyID = @CompanyID
	                            ORDER BY PrescriptionSettings.PrescriptionID, PrescriptionSettings.Rank";
                // The company ID argument is replaced here by the current identity's company, so
                // the value passed in never reaches the query.
                companyID = ((EncoreIdentity)Thread.CurrentPrincipal.Identity).CompanyId;
                using (ISqlCommandWrapper sqlPrescriptionSettingsCommand = DBEncore.CreateCommand(System.Data.CommandType.Text, prescriptionSettingsQueryStr))
                {
                    // Only the scalar company ID is bound. This overload has no patient table
                    // parameter.
                    sqlPrescriptionSettingsCommand.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyID);
                    using (IDataReader dataReader = DBEncore.GetDataReader(sqlPrescriptionSettingsCommand))
                    {
                        // PopulatePrescriptionSettings builds the PrescriptionID-keyed dictionary
                        // from the rows read.
                        prescriptionSettingsDictionary = PopulatePrescriptionSettings(dataReader);
                    }
                }
            }
            catch (System.Exception dbException)
            {
                // Wraps any failure, including a failed identity cast, with the company ID in
                // effect at that moment.
                throw new DataAccessException(
                    "Unable to retireve base prescription information for all patients in company :" + companyID, dbException);
            }
            finally
            {
                // Runs on both success and failure, after the reader and command are disposed.
                // None of the other methods here call Disconnect.
                DBEncore.Disconnect();
            }


            // Returns the PrescriptionID-keyed dictionary filled from the reader.
            return prescriptionSettingsDictionary;
        }

        /// <summary>
        /// This function Gets all the the prescription settings based on the CompanyID in a dictionary.
        ///
        /// Return: Dictionary with PrescriptionID as the key, and a List of Prescription Settings for that PrescriptionID
        /// </summary>
        /// <param name="patientIDS">The patients for whom we are attempting to return the Prescription Settings</param>
        /// <returns></returns>
        private IDictionary<int, IList<PrescriptionSettingsDataDT>> GetPrescriptionSettings(IList<int> patientIDS)
        {
            // Starts empty so the method has a defined value on the success path, even though the
            // populate result replaces it.
            IDictionary<int, IList<PrescriptionSettingsDataDT>> prescriptionSettingsDictionary = new Dictionary<int, IList<PrescriptionSettingsDataDT>>();
            // Starts at -1 so an error raised before the identity is read shows -1 in the message.
            int companyID = -1;
            try
            {
                // Filters by company and by the patient table parameter. Unlike the company-wide
                // query, it does not join Person. The ordering again groups rows by
                // PrescriptionID, ranked within each group.
                const string prescriptionSettingsQueryStr = @"SELECT PrescriptionSettings.PrescriptionID,
                                    PrescriptionSettings.Rank,
                                    PrescriptionSettings.PrescriptionSettingsID,
                                    UnitMode.Mode,
                                    UnitMode.Attribute
	                            FROM PrescriptionSettings WITH (NOLOCK)
                                        INNER JOIN Prescriptions WITH (NOLOCK) ON Prescriptions.PrescriptionID = PrescriptionSettings.PrescriptionID
			                            INNER JOIN Interaction WITH (NOLOCK) ON Prescriptions.CompanyID = Interaction.CompanyID
								                                          AND Prescriptions.InteractionID = Interaction.InteractionID
                                        INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                        INNER JOIN UnitMode WITH (NOLOCK) ON UnitMode.UnitModeID = PrescriptionSettings.UnitModeID
	                            WHERE   Interaction.CompanyID = @CompanyID
	                            ORDER BY PrescriptionSettings.PrescriptionID, PrescriptionSettings.Rank";


                // The company still comes from the current identity, so patients in the list who
                // belong to another company yield no rows.
                companyID = ((EncoreIdentity)Thread.CurrentPrincipal.Identity).CompanyId;
                // Joined on the ID column, so an empty patient list returns no settings.
                DataTable PatientIdsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                // Unlike the company-wide overload, this one has no finally block calling
                // Disconnect.
                using (ISqlCommandWrapper sqlPrescriptionSettingsCommand = DBEncore.CreateCommand(System.Data.CommandType.Text, prescriptionSettingsQueryStr))
                {
                    sqlPrescriptionSettingsCommand.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyID);
                    // Bound as the dbo.GenIDs table type, as in the base prescription query.
                    sqlPrescriptionSettingsCommand.AddInParameter("@PatientIDs", "dbo.GenIDs", PatientIdsTable);
                    using (IDataReader dataReader = DBEncore.GetDataReader(sqlPrescriptionSettingsCommand))
                    {
                        // The resulting dictionary is keyed by PrescriptionID.
                        prescriptionSettingsDictionary = PopulatePrescriptionSettings(dataReader);
                    }
                }
            }
            catch (System.Exception dbException)
            {
                // Wraps any failure, with the company ID in effect at that moment.
                throw new DataAccessException(
                    "Unable to retireve base prescription information for all patients in company :" + companyID, dbException);
            }

            // Returns the PrescriptionID-keyed dictionary filled from the reader.
            return prescriptionSettingsDictionary;
        }

    }

}
