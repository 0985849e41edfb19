/*
 * Reads patients for bulk export from SQL Server through DBEncore, in two shapes: PatientSelection
 * rows, either for a whole company or as a delta since an export time, and full PatientDT
 * demographics keyed by patient ID, either for a list of IDs or for a whole company. Each method
 * that reaches the database builds a text SQL command, binds its parameters, and passes the open
 * reader to PopulatePatientSelection or PopulatePatientDemographics. It wraps any failure in a
 * DataAccessException and calls DBEncore.Disconnect in a finally block. The demographic queries
 * depend on the database version passed in: exactly 2.3 adds a LowSaturationThreshold column,
 * while 2.4 and later fetch patient settings in a second call through GetEntitySettings and attach
 * them to each PatientDT. GetPatientDelta and the ID-list GetPatients read the company from
 * this.CompanyID, so that property must be set before either is called; the other two methods take
 * the company as an argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface.EPBulkExport;
using Encore.Exception;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.People;
using Encore.SqlServer.Contract;
using System.Linq;
using Encore.Utilities;
using Encore.DataContainers.Entity;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        ///  EDIExportDataAccess constructor
        /// </summary>
        public EDIExportDataAccess()
        { }

        /// <summary>
        /// Gets the patients of the given company to export, based on the provided interaction filter, as part of an initial export.
        /// </summary>
        /// <param name="companyID">The company id to get selection for.</param>
        /// <param name="PatientInteractionDateFilter">Patient interaction date filter.</param>
        /// <returns>
        /// The list of patient and associated info to export for the given companyID.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any exception that occurs during call to the database..
        /// </exception>
        public IList<PatientSelection> GetPatientSelection(int companyID, DateTime PatientInteractionDateFilter)
        {
            // Declared outside the try so the finally block and the return can use it; any failure
            // rethrows, so a caller never gets this initial null from a failed read.
            IList<PatientSelection> patientSelectionList = null;

            try
            {

                // The CTE ranks each patient's interactions newest first, with LastUpdateTime and
                // then InteractionID breaking ties so exactly one row per patient gets RowNumber
                // 1. Active patients are always returned. Inactive patients are returned only if
                // their latest interaction falls on or after the start of the filter's day, and
                // the DATEADD/DATEDIFF pair truncates the filter to midnight, so 3:45 PM on a day
                // admits interactions from 12:00 AM that day. ISNULL maps patients with no
                // interactions to the lowest datetime value, which leaves them out unless the
                // filter is that low too. Patients whose office or clinician Person row is missing
                // drop out of the inner joins.
                string selectSql =
                        @"WITH AllPatientLastInteraction ( CompanyID, PatientID, InteractionTime, RowNumber )
                                        AS ( SELECT   I.CompanyID,I.PatientID,I.InteractionTime,
                                                ROW_NUMBER() OVER ( PARTITION BY I.CompanyID,I.PatientID ORDER BY I.InteractionTime DESC, I.LastUpdateTime DESC, I.InteractionID DESC ) AS RowNumber
                                                FROM     dbo.Interaction I
                                                WHERE    I.CompanyID = @CompanyID
                                            )
                                       SELECT Person.FirstName, Person.LastName,Person.MiddleName, Patient.PatientUUID, 
                                     Patient.Active, Person.PersonGUID, Patient.PatientID, Office.OfficeName, 
                                     c.FirstName AS ClinicianFirstName, c.LastName AS ClinicianLastName, 
                                     c.Title AS ClinicianTitle 
                                     FROM Patient WITH(NOLOCK) 
                                     INNER JOIN Person WITH (NOLOCK) ON Patient.PatientID = Person.PersonID 
                                        AND Patient.CompanyID = Person.CompanyID AND Person.CompanyID = @CompanyID 
                                     INNER JOIN Office WITH (NOLOCK) ON Person.OfficeID = Office.OfficeID 
                                     INNER JOIN Person c WITH (NOLOCK) ON Patient.ClinicianID = c.PersonID
                                     LEFT OUTER JOIN  AllPatientLastInteraction APLI ON Patient.PatientID = APLI.PatientID
                                                 AND Patient.CompanyID = APLI.CompanyID
                                                 AND APLI.RowNumber = 1
                                     WHERE   ( Patient.Active = 1 )
                                                OR ( ( Patient.Active = 0 )
                                                        AND ( ISNULL(APLI.InteractionTime, '01/01/1753')
                                                            >= DATEADD(Day, DATEDIFF(Day, 0, @PatientInteractionDateFilter),0) )
                                             )

                                     Order by Person.LastName, Person.FirstName";

                // CommandType.Text sends the string above as-is; all caller values go in as typed
                // parameters rather than being spliced into the SQL.
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand(CommandType.Text, selectSql))
                {
                    // The same @CompanyID limits both the CTE's interactions and the Person join,
                    // so the ranked interactions and the patients come from one company.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The full date and time is passed; the query itself discards the time portion
                    // before comparing.
                    command.AddInParameter("@PatientInteractionDateFilter", SqlDbType.DateTime, PatientInteractionDateFilter);

                    // The reader is disposed when this using block ends, which happens before the
                    // finally block disconnects.
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        // PopulatePatientSelection maps each row in the name-sorted order the
                        // query gives, so the list keeps last-name, first-name order.
                        patientSelectionList = PopulatePatientSelection(reader);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Every exception, including one raised while mapping rows, is rethrown as
                // DataAccessException with the original as the inner exception and the company ID
                // in the message.
                throw new DataAccessException("Unable to retrieve patient selection list for company Id :" + companyID, ex);
            }
            finally
            {
                // Runs after both success and failure, so the connection is released even when the
                // DataAccessException above is propagating.
                this.DBEncore.Disconnect();
            }

            // Holds whatever PopulatePatientSelection built; this line is reached only on success.
            return patientSelectionList;
        }

        /// <summary>
        /// Gets the delta patients from the date provided based on the provided interaction filter.
        /// </summary>
        /// <param name="exportTime">The exportTime to get patients from.</param>
        /// <param name="PatientInteractionDateFilter">Patient interaction date filter.</param>
        /// <returns>
        /// The list of patient and associated info to export for the given companyID.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any exception that occurs during call to the database..
        /// </exception>
        public IList<PatientSelection> GetPatientDelta(DateTime exportTime, DateTime PatientInteractionDateFilter)
        {
            // Same pattern as GetPatientSelection: set inside the try, and only returned if
            // nothing threw.
            IList<PatientSelection> patientSelectionList = null;

            // Any failure below, from building the command through mapping rows, is caught and
            // wrapped by the catch that follows.
            try
            {

                // Same output columns and active/inactive filter as the initial selection. The
                // extra inner join to Interaction keeps only patients with at least one
                // interaction whose LastUpdateTime is strictly after @ExportTime, so an
                // interaction stamped exactly at the export time is not picked up again. A patient
                // whose only change is to the patient record itself, with no newer interaction, is
                // not returned. DISTINCT is needed because a patient with three updated
                // interactions would otherwise appear three times after the join.
                string selectSql =
                                        @"WITH AllPatientLastInteraction ( CompanyID, PatientID, InteractionTime, RowNumber )
                                        AS ( SELECT   I.CompanyID,I.PatientID,I.InteractionTime,
                                                ROW_NUMBER() OVER ( PARTITION BY I.CompanyID,I.PatientID ORDER BY I.InteractionTime DESC, I.LastUpdateTime DESC, I.InteractionID DESC ) AS RowNumber
                                                FROM     dbo.Interaction I
                                                WHERE    I.CompanyID = @CompanyID
                                            )
                                        SELECT DISTINCT Person.FirstName,
		                                Person.LastName,
		                                Person.MiddleName,
		                                Patient.PatientUUID,
		                                Patient.Active,
		                                Person.PersonGUID,
		                                Patient.PatientID,
		                                Office.OfficeName,
		                                c.FirstName AS ClinicianFirstName,
		                                c.LastName AS ClinicianLastName,
		                                c.Title AS ClinicianTitle
                                   FROM Patient WITH(NOLOCK)
		                                INNER JOIN Interaction WITH (NOLOCK) ON Patient.PatientID = Interaction.PatientID
									                                and Interaction.CompanyID = @CompanyID
									                                and Interaction.LastUpdateTime > @ExportTime
		                                INNER JOIN Person WITH (NOLOCK) ON Patient.PatientID = Person.PersonID
									                                AND Person.CompanyID = @CompanyID
		                                INNER JOIN Office WITH (NOLOCK) ON Person.OfficeID = Office.OfficeID
		                                INNER JOIN Person c WITH (NOLOCK) ON Patient.ClinicianID = c.PersonID
                                        LEFT OUTER JOIN  AllPatientLastInteraction APLI ON Patient.PatientID = APLI.PatientID
                                                    AND Patient.CompanyID = APLI.CompanyID
                                                    AND APLI.RowNumber = 1
                                        WHERE   ( Patient.Active = 1 )
                                                OR ( ( Patient.Active = 0 )
                                                        AND ( ISNULL(APLI.InteractionTime, '01/01/1753')
                                                            >= DATEADD(Day, DATEDIFF(Day, 0, @PatientInteractionDateFilter),0) )
                                                )
	                                Order by Person.LastName, Person.FirstName";

                // The delta query text is run as a plain text command, like the initial selection.
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand(CommandType.Text, selectSql))
                {
                    // Uses the instance's CompanyID rather than a parameter, so the company must
                    // be set on this object before the call; the same value scopes the CTE, the
                    // Interaction join and the Person join.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                    // The cut-off from the previous export; only interactions last updated after
                    // it qualify a patient for the delta.
                    command.AddInParameter("@ExportTime", SqlDbType.DateTime, exportTime);
                    // Same meaning as in GetPatientSelection; it decides which inactive patients
                    // are still exported.
                    command.AddInParameter("@PatientInteractionDateFilter", SqlDbType.DateTime, PatientInteractionDateFilter);

                    // The reader is closed when this block exits, ahead of the Disconnect in
                    // finally.
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        // Uses the same mapper as the initial selection, so both methods return
                        // rows of the same shape.
                        patientSelectionList = PopulatePatientSelection(reader);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message reports this.CompanyID because that is the company the query
                // actually used.
                throw new DataAccessException("Unable to retrieve patient delta selection list for company Id :" + this.CompanyID, ex);
            }
            finally
            {
                // Releases the connection whether or not the query succeeded.
                this.DBEncore.Disconnect();
            }

            // Only reached on success; otherwise the DataAccessException above propagates.
            return patientSelectionList;
        }

        /// <summary>
        /// Gets the patient list provided the list of patient IDs.
        /// </summary>
        /// <param name="patientIDS">The patient IDS</param>
        /// <returns>
        /// The dictionary of patients.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any exception that occurs during call to the database..
        /// </exception>
        public IDictionary<int, PatientDT> GetPatients(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion)
        {
            // Starts as an empty, non-null dictionary so the early return below hands callers
            // something they can enumerate.
            IDictionary<int, PatientDT> patientDTDictionary = new Dictionary<int, PatientDT>();

            // A null or empty ID list returns at once without touching the database; because this
            // happens before the try, Disconnect is not called on this path.
            if (patientIDS == null || patientIDS.Count == 0)
            {
                // Returns the empty dictionary created above.
                return patientDTDictionary;
            }

            // From here on any exception is wrapped in DataAccessException and the connection is
            // released in finally.
            try
            {
                // The column list is shared in shape with the company-wide overload, and
                // PopulatePatientDemographics reads both results, so a column added or renamed
                // here must be matched there and in the mapper. Aliases such as FacilityPatientID,
                // SleepLabGuid and the Primary/Secondary insurance names are the names the mapper
                // sees, not the table column names. The first two columns appear in the reverse
                // order from the other overload.
                string selectSql = @"SELECT  DISTINCT dbo.Person.PersonGUID,
			                        dbo.Person.PersonID,
                                    dbo.Person.FirstName,
                                    dbo.Person.LastName,
                                    dbo.Person.MiddleName,
                                    dbo.Person.Title,
                                    dbo.Person.Suffix,
                                    dbo.Person.BirthDate,
                                    dbo.Person.GenderID AS Gender,
                                    dbo.Person.MaritalStatusID,
                                    dbo.Office.OfficeGUID,
                                    dbo.ContactInformation.Address1 AS StreetLine1,
                                    dbo.ContactInformation.Address2 AS StreetLine2,
                                    dbo.ContactInformation.City,
                                    dbo.ContactInformation.State,
                                    dbo.ContactInformation.PostalCode,
                                    dbo.ContactInformation.Fax,
                                    dbo.ContactInformation.Country,
                                    dbo.ContactInformation.HomePhone,
                                    dbo.ContactInformation.WorkPhone,
                                    dbo.ContactInformation.AlternatePhone,
                                    dbo.ContactInformation.Email,
                                    dbo.ContactInformation.URL AS WebURL,
                                    dbo.Patient.PatientUUID AS FacilityPatientID,
                                    dbo.Patient.Comments AS PatientComments,
                                    dbo.Patient.GovernmentID,
                                    dbo.Patient.FullName,
                                    dbo.Patient.BestTimeToContact,
                                    dbo.Patient.LastUpdateTime,
                                    dbo.Patient.StartOfDayHour,
                                    dbo.Patient.DateCreated,
                                    dbo.Patient.Active,
                                    InsuranceProvider1.InsuranceProviderID AS InsuranceProviderID1,
                                    InsuranceProvider1.InsuranceProviderGUID AS InsuranceProviderGuid1,
                                    InsuranceProvider2.InsuranceProviderID AS InsuranceProviderID2,
                                    InsuranceProvider2.InsuranceProviderGUID AS InsuranceProviderGuid2,
                                    Office2.OfficeID AS SleepLabID,
                                    Office2.OfficeGUID AS SleepLabGuid,
                                    Person2.PersonGUID AS ClinicianGuid,
                                    Person3.PersonID AS SleepDoctorID,
                                    Person3.PersonGUID AS SleepDocterGuid,
                                    Person4.PersonID AS PCPID,
                                    Person4.PersonGUID AS PCPGuid,
                                    dbo.Patient.FirstNamePronunciation,
                                    dbo.Patient.LastNamePronunciation,
                                    dbo.Patient.Photo AS PatientPhoto,
			                        dbo.Patient.PatientPreferredContactMethodID,
			                        dbo.Office.TimeZoneID,
			                        InsurancePolicy1.InsuranceNum AS PrimaryInsurancePolicyHolderIDNumber,
			                        InsurancePolicy1.GroupNum AS PrimaryInsuranceGroupNumber,
			                        InsurancePolicy1.PolicyHolderName AS PrimaryInsurancePolicyHolderName,
                                    InsurancePolicy1.PolicyRelationship AS PrimaryInsuranceRelationshipToPolicyHolder,
			                        InsurancePolicy2.InsuranceNum AS SecondaryInsurancePolicyHolderIDNumber,
			                        InsurancePolicy2.GroupNum AS SecondaryInsuranceGroupNumber,
			                        InsurancePolicy2.PolicyHolderName AS SecondaryInsurancePolicyHolderName,
			                        InsurancePolicy2.PolicyRelationship AS SecondaryInsuranceRelationshipToPolicyHolder ";

                // Encore 2.3 included another column, so we have to include a version check
                if (dbMajorVersion == 2 && dbMinorVersion == 3)
                {
                    // Added only when the version is exactly 2.3; for 2.4 or 3.0 the column is
                    // left out and settings are fetched separately further down. The same version
                    // numbers go to PopulatePatientDemographics so it knows whether this column is
                    // present.
                    selectSql = selectSql + @", Patient.LowSaturationThreshold ";
                }

                // Rows start from the @PatientIDs table parameter, so only listed IDs that are
                // patients of this.CompanyID come back; unknown IDs are simply absent from the
                // result. In the optional joins an ID of -1 is excluded, which yields NULL sleep
                // lab, sleep doctor, PCP and insurer columns for such patients.
                // InsurancePolicyTypeID 1 fills the Primary* aliases and 2 fills the Secondary*
                // aliases.
                selectSql = selectSql + 
                    @" FROM @PatientIDs patientIDtable
		                            INNER JOIN Person WITH (NOLOCK) ON patientIDtable.ID = Person.PersonID
			                        INNER JOIN dbo.Gender WITH (NOLOCK)
                                                         ON dbo.Person.GenderID = dbo.Gender.GenderID
                                    INNER JOIN dbo.Office WITH (NOLOCK)
                                                         ON dbo.Person.OfficeID = dbo.Office.OfficeID
                                    INNER JOIN dbo.ContactInformation WITH (NOLOCK)
                                                         ON Person.ContactInformationID = dbo.ContactInformation.ContactInformationID
                                    INNER JOIN dbo.Patient WITH (NOLOCK)
                                                         ON Person.PersonID = dbo.Patient.PatientID
                                                         AND Patient.CompanyID = @CompanyID
                                    LEFT OUTER JOIN dbo.Office Office2 WITH (NOLOCK)
                                        ON dbo.Patient.SleepLabID = Office2.OfficeID
                                            AND dbo.Patient.SleepLabID <> -1
                                    LEFT OUTER JOIN dbo.Person Person2 WITH (NOLOCK)
                                        ON dbo.Patient.ClinicianID = Person2.PersonID
                                    LEFT OUTER JOIN dbo.Person Person3 WITH (NOLOCK)
                                        ON dbo.Patient.SleepDrID = Person3.PersonID
                                            AND dbo.Patient.SleepDrID <> -1
                                    LEFT OUTER JOIN dbo.Person Person4 WITH (NOLOCK)
                                        ON dbo.Patient.PCPID = Person4.PersonID
                                            AND dbo.Patient.PCPID <> -1
                                    LEFT OUTER JOIN dbo.InsuranceProvider InsuranceProvider1 WITH (NOLOCK)
                                        ON dbo.Patient.InsuranceProviderID1 = InsuranceProvider1.InsuranceProviderID
                                            AND dbo.Patient.InsuranceProviderID1 <> -1
                                    LEFT OUTER JOIN dbo.InsuranceProvider InsuranceProvider2 WITH (NOLOCK)
                                        ON dbo.Patient.InsuranceProviderID2 = InsuranceProvider2.InsuranceProviderID
                                            AND dbo.Patient.InsuranceProviderID2 <> -1
                                    LEFT OUTER JOIN dbo.InsurancePolicy InsurancePolicy1 WITH (NOLOCK)
                                        ON InsurancePolicy1.PatientID = dbo.Patient.PatientID AND InsurancePolicy1.InsurancePolicyTypeID = 1
                                    LEFT OUTER JOIN dbo.InsurancePolicy InsurancePolicy2 WITH (NOLOCK)
                                        ON InsurancePolicy2.PatientID = dbo.Patient.PatientID AND InsurancePolicy2.InsurancePolicyTypeID = 2";

                // convert the IDs into a DataTable to be passed into SQL Server as a User-Defined Table Type
                DataTable patientIDDataTable = Utility.GetTableFromIDS(patientIDS,"Patients", "ID");

                // Built only after the SQL string is final, since the version-dependent column is
                // appended above.
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand(CommandType.Text, selectSql))
                {
                    // The company comes from this.CompanyID, so IDs that belong to another company
                    // are filtered out by the Patient join.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                    // Sent as a structured parameter of type dbo.GenIDs; the DataTable's "ID"
                    // column is what the query reads as patientIDtable.ID, so the two names must
                    // stay in step.
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDDataTable);

                    // The reader is closed when this inner block ends, before the settings query
                    // below runs on the same DBEncore.
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        // Replaces the empty dictionary with the mapper's result; the settings
                        // loop below matches entries by their keys against setting.EntityId.
                        patientDTDictionary = PopulatePatientDemographics(reader, dbMajorVersion, dbMinorVersion);
                    }

                    // get the patient settings in another call

                    if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
                    {
                        // Settings are fetched only when at least one patient was found, which
                        // avoids a second database call for an empty result.
                        if (patientDTDictionary != null && patientDTDictionary.Count > 0)
                        {
                            // Passes the caller's full ID list rather than the IDs actually found,
                            // so settings may come back for IDs with no dictionary entry; the
                            // ContainsKey check below discards those.
                            EntitySettings patientSettings = GetEntitySettings(patientIDS);

                            // Each setting row becomes one PatientDTSetting, so a patient with
                            // four settings ends up with four entries in its list.
                            foreach (EntitySetting setting in patientSettings)
                            {
                                // A fresh object per setting, so no two patients share the same
                                // setting instance.
                                PatientDTSetting patientSetting = new PatientDTSetting();

                                // The definition ID is narrowed to int to fit PatientDTSetting.
                                patientSetting.SettingDefinitionId = (int)setting.Definition.Id;
                                // The value is copied across as GetEntitySettings returned it.
                                patientSetting.SettingValue = setting.Value;

                                // Drops settings whose entity is not in the demographics result,
                                // for example an ID from the input list that belongs to another
                                // company.
                                if (patientDTDictionary.ContainsKey(setting.EntityId))
                                {
                                    // Appends when the patient already has a list, whether from an
                                    // earlier setting in this loop or from the mapper.
                                    if (patientDTDictionary[setting.EntityId].PatientSettings != null)
                                    {
                                        // Later settings for the same patient are added after
                                        // earlier ones, in the order GetEntitySettings yields
                                        // them.
                                        patientDTDictionary[setting.EntityId].PatientSettings.Add(patientSetting);
                                    }
                                    else
                                    {
                                        // Created lazily on a patient's first setting; patients
                                        // with no settings keep whatever PatientSettings value the
                                        // mapper gave them.
                                        IList<PatientDTSetting> patientSettingList = new List<PatientDTSetting>();
                                        // The first setting for this patient starts the new list.
                                        patientSettingList.Add(patientSetting);

                                        // Attaches the list so that later settings for the same
                                        // patient take the append branch above.
                                        patientDTDictionary[setting.EntityId].PatientSettings = patientSettingList;
                                    }
                                }
                            }
                        }
                    }                    
                }

            }
            catch (System.Exception ex)
            {
                // Covers failures in both the demographics query and the settings step, with the
                // original exception kept as the inner exception.
                throw new DataAccessException("Unable to retrieve the list of patient demographics for given list of IDS from company id : "
                                               + this.CompanyID, ex);
            }
            finally
            {
                // Runs on both success and failure once the try was entered; the empty-input early
                // return never reaches it.
                this.DBEncore.Disconnect();
            }

            // Holds demographics plus any attached settings, or the empty dictionary the mapper
            // produced when no rows matched.
            return patientDTDictionary;
        }

        /// <summary>
        /// Gets the complete list of patients for the given company along with demographic information.
        /// </summary>
        /// <param name="companyID">The company ID to get list of patient for.</param>
        /// <param name="dbMajorVersion">What version of the DB should be considered to use for the patient demographics. Some columns would be hidden from the resulting tables based on the value.</param>
        /// <param name="dbMinorVersion">What version of the DB should be considered to use for the patient demographics. Some columns would be hidden from the resulting tables based on the value.</param>
        /// <returns>
        /// The dictionary of patients.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any exception that occurs during call to the database..
        /// </exception>
        public IDictionary<int, PatientDT> GetPatients(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Replaced by the mapper's result on success; a failure rethrows, so this initial
            // empty dictionary is never returned from a failed read.
            IDictionary<int, PatientDT> patientDTDictionary = new Dictionary<int, PatientDT>();
           
            // Everything from building the SQL to attaching settings is covered by the catch and
            // finally below.
            try
            {
                // The same column list as the ID-list overload, so the two must be edited
                // together; only the FROM clause differs in how patients are chosen.
                string selectSql = @"SELECT  DISTINCT 	dbo.Person.PersonID,
			                        dbo.Person.PersonGUID,
                                    dbo.Person.FirstName,
                                    dbo.Person.LastName,
                                    dbo.Person.MiddleName,
                                    dbo.Person.Title,
                                    dbo.Person.Suffix,
                                    dbo.Person.BirthDate,
                                    dbo.Person.GenderID AS Gender,
                                    dbo.Person.MaritalStatusID,
                                    dbo.Office.OfficeGUID,
                                    dbo.ContactInformation.Address1 AS StreetLine1,
                                    dbo.ContactInformation.Address2 AS StreetLine2,
                                    dbo.ContactInformation.City,
                                    dbo.ContactInformation.State,
                                    dbo.ContactInformation.PostalCode,
                                    dbo.ContactInformation.Fax,
                                    dbo.ContactInformation.Country,
                                    dbo.ContactInformation.HomePhone,
                                    dbo.ContactInformation.WorkPhone,
                                    dbo.ContactInformation.AlternatePhone,
                                    dbo.ContactInformation.Email,
                                    dbo.ContactInformation.URL AS WebURL,
                                    dbo.Patient.PatientUUID AS FacilityPatientID,
                                    dbo.Patient.Comments AS PatientComments,
                                    dbo.Patient.GovernmentID,
                                    dbo.Patient.FullName,
                                    dbo.Patient.BestTimeToContact,
                                    dbo.Patient.LastUpdateTime,
                                    dbo.Patient.StartOfDayHour,
                                    dbo.Patient.DateCreated,
                                    dbo.Patient.Active,
                                    InsuranceProvider1.InsuranceProviderID AS InsuranceProviderID1,
                                    InsuranceProvider1.InsuranceProviderGUID AS InsuranceProviderGuid1,
                                    InsuranceProvider2.InsuranceProviderID AS InsuranceProviderID2,
                                    InsuranceProvider2.InsuranceProviderGUID AS InsuranceProviderGuid2,
                                    Office2.OfficeID AS SleepLabID,
                                    Office2.OfficeGUID AS SleepLabGuid,
                                    Person2.PersonGUID AS ClinicianGuid,
                                    Person3.PersonID AS SleepDoctorID,
                                    Person3.PersonGUID AS SleepDocterGuid,
                                    Person4.PersonID AS PCPID,
                                    Person4.PersonGUID AS PCPGuid,
                                    dbo.Patient.FirstNamePronunciation,
                                    dbo.Patient.LastNamePronunciation,
                                    dbo.Patient.Photo AS PatientPhoto,
			                        dbo.Patient.PatientPreferredContactMethodID,
			                        dbo.Office.TimeZoneID,
			                        InsurancePolicy1.InsuranceNum AS PrimaryInsurancePolicyHolderIDNumber,
			                        InsurancePolicy1.GroupNum AS PrimaryInsuranceGroupNumber,
			                        InsurancePolicy1.PolicyHolderName AS PrimaryInsurancePolicyHolderName,
                                    InsurancePolicy1.PolicyRelationship AS PrimaryInsuranceRelationshipToPolicyHolder,
			                        InsurancePolicy2.InsuranceNum AS SecondaryInsurancePolicyHolderIDNumber,
			                        InsurancePolicy2.GroupNum AS SecondaryInsuranceGroupNumber,
			                        InsurancePolicy2.PolicyHolderName AS SecondaryInsurancePolicyHolderName,
			                        InsurancePolicy2.PolicyRelationship AS SecondaryInsuranceRelationshipToPolicyHolder ";

                // Encore 2.3 included another column, so we have to include a version check
                if (dbMajorVersion == 2 && dbMinorVersion == 3)
                {
                    // As in the other overload, exactly version 2.3 gets this column and the
                    // mapper is told the same version so it reads it.
                    selectSql = selectSql + @", Patient.LowSaturationThreshold ";
                }

                // Starts from every Person and keeps only those that join to a Patient of
                // @CompanyID, so this returns every patient of the company that has a gender,
                // office and contact record. The -1 exclusions and the primary/secondary insurance
                // policy joins behave as in the ID-list overload.
                selectSql = selectSql +
                @" FROM Person WITH (NOLOCK) 
			                        INNER JOIN dbo.Gender WITH (NOLOCK)
                                                         ON dbo.Person.GenderID = dbo.Gender.GenderID
                                    INNER JOIN dbo.Office WITH (NOLOCK)
                                                         ON dbo.Person.OfficeID = dbo.Office.OfficeID
                                    INNER JOIN dbo.ContactInformation WITH (NOLOCK)
                                                         ON Person.ContactInformationID = dbo.ContactInformation.ContactInformationID
                                    INNER JOIN dbo.Patient WITH (NOLOCK)
                                                         ON Person.PersonID = dbo.Patient.PatientID
                                                         AND Patient.CompanyID = @CompanyID
                                    LEFT OUTER JOIN dbo.Office Office2 WITH (NOLOCK)
                                        ON dbo.Patient.SleepLabID = Office2.OfficeID
                                            AND dbo.Patient.SleepLabID <> -1
                                    LEFT OUTER JOIN dbo.Person Person2 WITH (NOLOCK)
                                        ON dbo.Patient.ClinicianID = Person2.PersonID
                                    LEFT OUTER JOIN dbo.Person Person3 WITH (NOLOCK)
                                        ON dbo.Patient.SleepDrID = Person3.PersonID
                                            AND dbo.Patient.SleepDrID <> -1
                                    LEFT OUTER JOIN dbo.Person Person4 WITH (NOLOCK)
                                        ON dbo.Patient.PCPID = Person4.PersonID
                                            AND dbo.Patient.PCPID <> -1
                                    LEFT OUTER JOIN dbo.InsuranceProvider InsuranceProvider1 WITH (NOLOCK)
                                        ON dbo.Patient.InsuranceProviderID1 = InsuranceProvider1.InsuranceProviderID
                                            AND dbo.Patient.InsuranceProviderID1 <> -1
                                    LEFT OUTER JOIN dbo.InsuranceProvider InsuranceProvider2 WITH (NOLOCK)
                                        ON dbo.Patient.InsuranceProviderID2 = InsuranceProvider2.InsuranceProviderID
                                            AND dbo.Patient.InsuranceProviderID2 <> -1
                                    LEFT OUTER JOIN dbo.InsurancePolicy InsurancePolicy1 WITH (NOLOCK)
                                        ON InsurancePolicy1.PatientID = dbo.Patient.PatientID AND InsurancePolicy1.InsurancePolicyTypeID = 1
                                    LEFT OUTER JOIN dbo.InsurancePolicy InsurancePolicy2 WITH (NOLOCK)
                                        ON InsurancePolicy2.PatientID = dbo.Patient.PatientID AND InsurancePolicy2.InsurancePolicyTypeID = 2";

                // Built once the optional 2.3 column has been appended.
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand(CommandType.Text, selectSql))
                {
                    // Takes the company from the argument, unlike the ID-list overload, which uses
                    // this.CompanyID.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    // This reader is disposed before the settings query is issued.
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        // The version arguments let the mapper know whether LowSaturationThreshold
                        // is in the result.
                        patientDTDictionary = PopulatePatientDemographics(reader, dbMajorVersion, dbMinorVersion);
                    }

                    // get the patient settings in another call

                    if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
                    {
                        // Skips the settings call for versions before 2.4 and when the company has
                        // no patients.
                        if (patientDTDictionary != null && patientDTDictionary.Count > 0)
                        {
                            // Builds the ID list from the patients actually returned, so every
                            // setting fetched belongs to a dictionary entry.
                            IList<int> patientIDS = new List<int>(patientDTDictionary.Keys);
                            // One call fetches settings for every patient found, rather than one
                            // call per patient.
                            EntitySettings patientSettings = GetEntitySettings(patientIDS);

                            // Each setting is turned into a PatientDTSetting and attached to its
                            // patient, as in the ID-list overload.
                            foreach (var setting in patientSettings)
                            {
                                // One new object per setting row.
                                PatientDTSetting patientSetting = new PatientDTSetting();

                                // The definition ID is narrowed to int for the export type.
                                patientSetting.SettingDefinitionId = (int)setting.Definition.Id;
                                // The value is carried over unchanged.
                                patientSetting.SettingValue = setting.Value;

                                // Still checked even though the IDs came from the dictionary,
                                // which guards against settings keyed to other entities.
                                if (patientDTDictionary.ContainsKey(setting.EntityId))
                                {
                                    // An existing list, from the mapper or an earlier setting, is
                                    // appended to.
                                    if (patientDTDictionary[setting.EntityId].PatientSettings != null)
                                    {
                                        // Keeps the order in which GetEntitySettings returned the
                                        // settings.
                                        patientDTDictionary[setting.EntityId].PatientSettings.Add(patientSetting);
                                    }
                                    else
                                    {
                                        // Created on a patient's first setting only.
                                        IList<PatientDTSetting> patientSettingList = new List<PatientDTSetting>();
                                        // The first setting for this patient starts its list.
                                        patientSettingList.Add(patientSetting);

                                        // Once assigned, later settings for this patient take the
                                        // append branch.
                                        patientDTDictionary[setting.EntityId].PatientSettings = patientSettingList;
                                    }
                                }
                            }
                        }
                    }   
                }
            }
            catch (System.Exception ex)
            {
                // The message names the companyID argument that the query used.
                throw new DataAccessException("Unable to retrieve the list of patient demographics PatientDT for company id : "
                                               + companyID, ex);
            }
            finally
            {
                // Releases the connection after success or failure.
                this.DBEncore.Disconnect();
            }

            // Each value carries demographics and, for 2.4 and later, any patient settings.
            return patientDTDictionary;
        }
    }
}
