/*
 * Reads export data for patient interactions from SQL Server and groups each result set into a
 * dictionary keyed by patient ID, where each value holds that patient's rows in the order they
 * were read. Three kinds of data are covered: Short FOSQ questionnaire answers pivoted into ten
 * question columns, patient contacts, and phone-in compliance records. The contact methods choose
 * between a narrower and a wider query from the database major and minor version passed in. The
 * compliance method first probes the schema for four optional columns. Every method rethrows any
 * failure as a DataAccessException carrying a company ID, and the contact and compliance methods
 * disconnect DBEncore in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface.EPBulkExport;
using Encore.DataContainers;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Retrieves all Short FOSQ interactions for a list of patients
        /// </summary>
        /// <param name="patientIDS">The specified List of PatientIDs</param>
        public IDictionary<int, IList<ShortFOSQDT>> GetShortFosqInteractions(IList<int> patientIDS)
        {
            // The result is keyed by patient ID. A patient with no type 42 interactions in the
            // company gets no entry at all, so callers see a missing key rather than an empty
            // list.
            IDictionary<int, IList<ShortFOSQDT>> interactionsDictionary = new Dictionary<int, IList<ShortFOSQDT>>();
            try
            {
                // Answers come only from interactions of type 42 that belong to the instance's
                // company and to one of the listed patients. PIVOT groups by every column it does
                // not pivot (patient, interaction GUID, type, both times and creator), so each
                // interaction becomes one row. Question numbers 1 to 10 become columns Q1 to Q10,
                // each holding SUM(Answer) over the DISTINCT inner rows. A question with no answer
                // row gives NULL in its column, and question numbers outside 1 to 10 are dropped.
                // Rows are ordered by patient, then interaction GUID.
                string sqlSelectQuestion = @" SELECT  PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid,
                                    [1] AS Q1,
                                    [2] AS Q2,
                                    [3] AS Q3,
                                    [4] AS Q4,
                                    [5] AS Q5,
                                    [6] AS Q6,
                                    [7] AS Q7,
                                    [8] AS Q8,
                                    [9] AS Q9,
                                    [10] AS Q10
                              FROM (SELECT DISTINCT dbo.Interaction.PatientID,
                                            dbo.Interaction.InteractionGUID,
                                            dbo.Interaction.InteractionTypeID,
                                            dbo.Interaction.InteractionTime,
                                            dbo.Interaction.LastUpdateTime,
                                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
                                            dbo.QuestionnaireTest.QuestionNum,
                                            dbo.QuestionnaireTest.Answer
                                     FROM   dbo.QuestionnaireTest WITH (NOLOCK)
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                        ON QuestionnaireTest.InteractionID = Interaction.InteractionID
                                                        AND Interaction.CompanyID = @CompanyID
                                                        AND Interaction.InteractionTypeID = 42
                                            INNER JOIN @PatientIDs patientIDtable
						                        ON patientIDtable.ID = Interaction.PatientID
      	                                      ) MasterData PIVOT ( SUM(Answer) FOR QuestionNum IN ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10]) ) AS PivotData
                            ORDER BY PatientID, InteractionGUID";

                // Builds a table from the ID list whose ID column is what the query joins on as
                // patientIDtable.ID. It is sent as the @PatientIDs table-valued parameter of type
                // dbo.GenIDs.
                var tbl = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                // The using blocks dispose the command and the data set even when a later row
                // conversion throws.
                using (var cmd = this.DBEncore.CreateCommand(CommandType.Text, sqlSelectQuestion))
                {
                    // The company comes from the instance's CompanyID, not from an argument, so
                    // this object must already be set to the intended company.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                    cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", tbl);

                    // Loads the whole result into an in-memory DataSet. The contact and compliance
                    // methods stream rows through a data reader instead. The query's single result
                    // set is Tables[0].
                    using (var ds = this.DBEncore.GetDataSet(cmd))
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            var shortFosq = new ShortFOSQDT();
                            // PatientID is used here only as the dictionary key; this method does
                            // not assign it to the ShortFOSQDT.
                            var patientID = Utility.GetSafeInt(dr["PatientID"]);
                            // Because the query filters on type 42, this cast always sees 42.
                            shortFosq.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                            shortFosq.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                            shortFosq.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                            // The creator subquery gives NULL when no Person row matches the
                            // interaction's CreatedBy.
                            shortFosq.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                            shortFosq.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);

                            // The Q1 to Q10 pivot columns of this row feed the question list, and
                            // any of them can be NULL when that question had no answer.
                            shortFosq.Questions = PopulateFosq10Questions(dr);

                            IList<ShortFOSQDT> fosqInteractions = null;
                            // Groups rows by patient: a patient's first row creates its list and
                            // later rows append to it. For rows from patients 7, 7 and 9 the
                            // result is {7: [first, second], 9: [third]}. Because the query orders
                            // by PatientID and then InteractionGUID, each list is in GUID order.
                            var isExistPatientListedInDictionary = interactionsDictionary.TryGetValue(patientID, out fosqInteractions);

                            if (isExistPatientListedInDictionary)
                            {
                                // The indexer returns the same list that TryGetValue placed in
                                // fosqInteractions, so either reference would append to the same
                                // list.
                                interactionsDictionary[patientID].Add(shortFosq);
                            }
                            else
                            {
                                fosqInteractions = new List<ShortFOSQDT>();
                                fosqInteractions.Add(shortFosq);
                                // The key is known to be absent in this branch, so this add
                                // through the dictionary's KeyValuePair overload does not hit a
                                // duplicate key.
                                interactionsDictionary.Add(new KeyValuePair<int, IList<ShortFOSQDT>>(patientID, fosqInteractions));
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Any failure, whether in building the ID table, running the query or converting a
                // column, is rethrown as a DataAccessException that names the instance's company,
                // with the original exception kept as the inner exception.
                throw new DataAccessException("Unable to retrieve Short Fosq interactions for a list of patients in company: " + this.CompanyID, ex);
            }

            return interactionsDictionary;
        }

        /// <summary>
        /// Gets a dictionary of patients that have associated Patient Contact
        /// </summary>
        /// <param name="companyID">CompanyID</param>
        /// <param name="dbMajorVersion">dbMajorVersion</param>
        /// <param name="dbMinorVersion">dbMinorVersion</param>
        public IDictionary<int, IList<PatientContactDT>> GetPatientContacts(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Unlike the list overload, this overload takes the company as an argument and covers
            // every patient in it; the instance's CompanyID is not used.
            IDictionary<int, IList<PatientContactDT>> patientsDictionary = new Dictionary<int, IList<PatientContactDT>>();
            try
            {
                // Versions 2.1 and 2.2 use the query without external IDs and GUIDs. Minor 3 and
                // above, and any major above 2, fall to the next branch. Any other version, such as
                // major 1 or 2.0, throws.
                if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
                {
                    {
                        //Use default columns
                        var sqlSelectQuestion = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
 			                        dbo.ContactReason.Description AS ContactReasonDescription,
 			                        dbo.PatientContact.Notes,
           	                        dbo.PatientContactType.Description AS PatientContactTypeDescription,
                                    dbo.PatientContact.ContactDate
                            FROM    dbo.PatientContact WITH (NOLOCK)
                                    INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                          ON PatientContact.InteractionID = Interaction.InteractionID
                                                             AND Interaction.CompanyID = @CompanyID
                                                             AND dbo.Interaction.Deleted = 0
                                    INNER JOIN dbo.PatientContactType WITH (NOLOCK)
                                                                 ON PatientContact.PatientContactTypeID = PatientContactType.PatientContactTypeID
                                                                    AND PatientContact.CompanyID = PatientContactType.CompanyID
                                    LEFT OUTER JOIN dbo.ContactReason WITH (NOLOCK)
                                                                       ON PatientContact.ContactReasonID = ContactReason.ContactReasonID
                                                                          AND ContactReason.CompanyID = PatientContact.CompanyID";

                        // The 2.1/2.2 query reads contacts whose interaction belongs to the
                        // company and is not marked deleted. The inner join to PatientContactType
                        // drops contacts whose type has no row under the same company. The left
                        // join to ContactReason keeps contacts that have no reason and gives them
                        // a NULL reason description. The query has no ORDER BY, so the order of
                        // contacts in each patient's list follows whatever row order the server
                        // returns.
                        using (var cmd = this.DBEncore.CreateCommand(CommandType.Text, sqlSelectQuestion))
                        {
                            // The company comes from the companyID argument.
                            cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                            // Rows are read forward once through a data reader, and the reader is
                            // disposed before the finally block disconnects.
                            using (var dr = this.DBEncore.GetDataReader(cmd))
                            {
                                while (dr.Read())
                                {
                                    var contact = new PatientContactDT();
                                    // PatientID is read separately only to choose the dictionary
                                    // key.
                                    var patientID = Utility.GetSafeInt(dr["PatientID"]);
                                    // The narrower populate call is paired with the narrower query
                                    // above, which lacks the external ID and GUID columns.
                                    contact = PopulatePatientContact(dr);

                                    IList<PatientContactDT> patientContacts = null;
                                    // Uses the same grouping as the FOSQ method: a patient's first
                                    // row creates the list and later rows append to it.
                                    var isExistPatientListedInDictionary = patientsDictionary.TryGetValue(patientID, out patientContacts);

                                    if (isExistPatientListedInDictionary)
                                    {
                                        patientsDictionary[patientID].Add(contact);
                                    }
                                    else
                                    {
                                        patientContacts = new List<PatientContactDT>();
                                        patientContacts.Add(contact);
                                        patientsDictionary.Add(new KeyValuePair<int, IList<PatientContactDT>>(patientID, patientContacts));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    {
                        // From 2.3 on, the query also returns the external IDs and GUIDs of the
                        // contact reason and the contact type. The two ContactReason values are
                        // NULL for contacts without a reason because of the left join. The
                        // filters, the joins and the lack of ORDER BY are the same as in the
                        // 2.1/2.2 branch.
                        var sqlSelectQuestion = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
 			                        dbo.ContactReason.Description AS ContactReasonDescription,
 			                        dbo.PatientContact.Notes,
           	                        dbo.PatientContactType.Description AS PatientContactTypeDescription,
                                    dbo.PatientContact.ContactDate,
                                    ContactReason.ExternalID AS ContactReasonExternalID,
                                    ContactReason.ContactReasonGUID,
                                    PatientContactType.ExternalID AS PatientContactTypeExternalID,
                                    PatientContactType.ContactTypeGUID
                            FROM    dbo.PatientContact WITH (NOLOCK)
                                    INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                          ON PatientContact.InteractionID = Interaction.InteractionID
                                                             AND Interaction.CompanyID = @CompanyID
                                                             AND dbo.Interaction.Deleted = 0
                                    INNER JOIN dbo.PatientContactType WITH (NOLOCK)
                                                                 ON PatientContact.PatientContactTypeID = PatientContactType.PatientContactTypeID
                                                                    AND PatientContact.CompanyID = PatientContactType.CompanyID
                                    LEFT OUTER JOIN dbo.ContactReason WITH (NOLOCK)
                                                                       ON PatientContact.ContactReasonID = ContactReason.ContactReasonID
                                                                          AND ContactReason.CompanyID = PatientContact.CompanyID";

                        using (var cmd = this.DBEncore.CreateCommand(CommandType.Text, sqlSelectQuestion))
                        {
                            cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                            using (var dr = this.DBEncore.GetDataReader(cmd))
                            {
                                while (dr.Read())
                                {
                                    var contact = new PatientContactDT();
                                    var patientID = Utility.GetSafeInt(dr["PatientID"]);
                                    // The wider query is paired with PopulatePatientContact2, and
                                    // the narrower query with PopulatePatientContact.
                                    contact = PopulatePatientContact2(dr);

                                    IList<PatientContactDT> patientContacts = null;
                                    var isExistPatientListedInDictionary = patientsDictionary.TryGetValue(patientID, out patientContacts);

                                    if (isExistPatientListedInDictionary)
                                    {
                                        patientsDictionary[patientID].Add(contact);
                                    }
                                    else
                                    {
                                        patientContacts = new List<PatientContactDT>();
                                        patientContacts.Add(contact);
                                        patientsDictionary.Add(new KeyValuePair<int, IList<PatientContactDT>>(patientID, patientContacts));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This exception is thrown inside the try, so the catch below wraps it again.
                    // Callers therefore get the generic retrieval message, with this exception as
                    // the inner exception.
                    throw new DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
                }
            }
            catch (System.Exception ex)
            {
                // Every failure, including the unsupported-version exception, is wrapped here with
                // the companyID argument in the message.
                throw new DataAccessException("Unable to retrieve PatientContacts for all patients in the company : " + companyID, ex);
            }
            finally
            {
                // Runs on success and on every exception path, after the reader has been disposed.
                this.DBEncore.Disconnect();
            }
            // Returns an empty dictionary when the company has no qualifying contacts.
            return patientsDictionary;
        }

        /// <summary>
        /// Gets a dictionary of patients that have associated Patient Contact for list of patients provided
        /// </summary>
        /// <param name="patientIDS">patientIDS</param>
        /// <param name="dbMajorVersion">dbMajorVersion</param>
        /// <param name="dbMinorVersion">dbMinorVersion</param>
        public IDictionary<int, IList<PatientContactDT>> GetPatientContacts(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion)
        {
            // Returns the same shape as the all-company overload, but only for the given patient
            // IDs, and it is scoped by the instance's CompanyID.
            IDictionary<int, IList<PatientContactDT>> patientsDictionary = new Dictionary<int, IList<PatientContactDT>>();
            try
            {
                // The version split matches the all-company overload above.
                if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
                {
                    {
                        //Use default columns
                        var sqlSelectQuestion = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
 			                        dbo.ContactReason.Description AS ContactReasonDescription,
 			                        dbo.PatientContact.Notes,
           	                        dbo.PatientContactType.Description AS PatientContactTypeDescription,
                                    dbo.PatientContact.ContactDate
                            FROM  dbo.PatientContact WITH (NOLOCK)
	                                INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                          ON PatientContact.InteractionID = Interaction.InteractionID
                                                             AND Interaction.CompanyID = @CompanyID
                                                             AND dbo.Interaction.Deleted = 0
			                        INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                    INNER JOIN dbo.PatientContactType WITH (NOLOCK)
                                                                 ON PatientContact.PatientContactTypeID = PatientContactType.PatientContactTypeID
                                                                    AND PatientContact.CompanyID = PatientContactType.CompanyID
                                    LEFT OUTER JOIN dbo.ContactReason WITH (NOLOCK)
                                                                       ON PatientContact.ContactReasonID = ContactReason.ContactReasonID
                                                                          AND ContactReason.CompanyID = PatientContact.CompanyID
                          Order by PatientID, InteractionGUID";

                        // The query above has the same filters and joins as the all-company
                        // 2.1/2.2 query, plus an inner join on the @PatientIDs table so that only
                        // listed patients come back. Its ORDER BY on patient and then interaction
                        // GUID fixes the order within each list.
                        var tbl = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                        using (var cmd = this.DBEncore.CreateCommand(CommandType.Text, sqlSelectQuestion))
                        {
                            // @CompanyID here is the instance's CompanyID, not an argument, and
                            // the catch message uses the same value.
                            cmd.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                            cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", tbl);
                            using (var dr = this.DBEncore.GetDataReader(cmd))
                            {
                                while (dr.Read())
                                {
                                    var contact = new PatientContactDT();
                                    var patientID = Utility.GetSafeInt(dr["PatientID"]);
                                    // The narrower populate call goes with the narrower query.
                                    contact = PopulatePatientContact(dr);

                                    IList<PatientContactDT> patientContacts = null;
                                    // A listed patient with no matching contacts never gets an
                                    // entry, so the result can have fewer keys than patientIDS.
                                    var isExistPatientListedInDictionary = patientsDictionary.TryGetValue(patientID, out patientContacts);

                                    if (isExistPatientListedInDictionary)
                                    {
                                        patientsDictionary[patientID].Add(contact);
                                    }
                                    else
                                    {
                                        patientContacts = new List<PatientContactDT>();
                                        patientContacts.Add(contact);
                                        patientsDictionary.Add(new KeyValuePair<int, IList<PatientContactDT>>(patientID, patientContacts));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    {
                        // The wider 2.3+ query for listed patients has the same columns as the
                        // all-company wider query, plus the patient-ID join and the ordering by
                        // patient and GUID.
                        var sqlSelectQuestion = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
 			                        ContactReason.Description AS ContactReasonDescription,
 			                        PatientContact.Notes,
           	                        PatientContactType.Description AS PatientContactTypeDescription,
                                    PatientContact.ContactDate,
                                    ContactReason.ExternalID AS ContactReasonExternalID,
                                    ContactReason.ContactReasonGUID,
                                    PatientContactType.ExternalID AS PatientContactTypeExternalID,
                                    PatientContactType.ContactTypeGUID
                            FROM  dbo.PatientContact WITH (NOLOCK)
	                                INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                          ON PatientContact.InteractionID = Interaction.InteractionID
                                                             AND Interaction.CompanyID = @CompanyID
                                                             AND dbo.Interaction.Deleted = 0
			                        INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                    INNER JOIN dbo.PatientContactType WITH (NOLOCK)
                                                                 ON PatientContact.PatientContactTypeID = PatientContactType.PatientContactTypeID
                                                                    AND PatientContact.CompanyID = PatientContactType.CompanyID
                                    LEFT OUTER JOIN dbo.ContactReason WITH (NOLOCK)
                                                                       ON PatientContact.ContactReasonID = ContactReason.ContactReasonID
                                                                          AND ContactReason.CompanyID = PatientContact.CompanyID
                          Order by PatientID, InteractionGUID";
                        // The ID table is built in each branch, but only one branch runs per call.
                        var tbl = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                        using (var cmd = this.DBEncore.CreateCommand(CommandType.Text, sqlSelectQuestion))
                        {
                            cmd.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                            cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", tbl);
                            using (var dr = this.DBEncore.GetDataReader(cmd))
                            {
                                while (dr.Read())
                                {
                                    var contact = new PatientContactDT();
                                    var patientID = Utility.GetSafeInt(dr["PatientID"]);
                                    // The wider populate call goes with the four extra columns of
                                    // this query.
                                    contact = PopulatePatientContact2(dr);

                                    IList<PatientContactDT> patientContacts = null;
                                    var isExistPatientListedInDictionary = patientsDictionary.TryGetValue(patientID, out patientContacts);

                                    if (isExistPatientListedInDictionary)
                                    {
                                        patientsDictionary[patientID].Add(contact);
                                    }
                                    else
                                    {
                                        patientContacts = new List<PatientContactDT>();
                                        patientContacts.Add(contact);
                                        patientsDictionary.Add(new KeyValuePair<int, IList<PatientContactDT>>(patientID, patientContacts));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The catch below wraps this exception as in the other overload, keeping it as
                    // the inner exception.
                    throw new DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
                }
            }
            catch (System.Exception ex)
            {
                // The message uses the instance's CompanyID, which is the company the query
                // filtered on.
                throw new DataAccessException("Unable to retrieve PatientContacts for all patients in the company : " + this.CompanyID, ex);
            }
            finally
            {
                // Disconnects on every path, once the reader has been disposed.
                this.DBEncore.Disconnect();
            }
            return patientsDictionary;
        }

        /// <summary>
        /// Gets a dictionary of patients that have associated PhoneInComplianceDT
        /// </summary>
        /// <param name="companyID">CompanyID</param>

        public IDictionary<int, IList<PhoneInComplianceDT>> GetPhoneInComplianceInteractions(int companyID)
        {
            // Covers every patient in the given company. The query applies no patient filter and
            // no filter on deleted interactions.
            IDictionary<int, IList<PhoneInComplianceDT>> phoneInComplianceDictionary = new Dictionary<int, IList<PhoneInComplianceDT>>();
            try
            {
                var sqlSelectQuestion = string.Empty;
                // Holds the probe's flag rather than a count: 0 means at least one of the extended
                // columns was found, and 1 means none were.
                var columnCount = 0;
                // The probe starts from @tableColumnsExists and sets it to 0 when sys.columns
                // lists at least one of the four names on an object named PhoneInCompliance. It
                // then selects the value as its result. For example, a schema with
                // TherapyHours7DayAvg on that table gives 0, and a schema with none of the four
                // names gives 1.
                var sqlQueryForTableContraints = @" IF EXISTS (SELECT 1 FROM sys.columns
                                      WHERE OBJECT_NAME(object_id) = 'PhoneInCompliance'
                                      AND name IN ('TherapyHours7DayAvg', 'TherapyHours30DayAvg', 'Sessions4HoursIn7Days','Sessions4HoursIn30Days'))
                                      BEGIN 
                   	                      SET @tableColumnsExists = 0
                                     END
                                            SELECT @tableColumnsExists";

                using (var cmd = this.DBEncore.CreateCommand(CommandType.Text, sqlQueryForTableContraints))
                {
                    // Seeds the flag with 1, so "columns absent" is the answer unless the IF
                    // EXISTS branch runs.
                    cmd.AddInParameter("@tableColumnsExists", SqlDbType.Int, 1);
                    // A SELECT of a variable with no FROM returns exactly one row, so the loop
                    // assigns columnCount once.
                    using (var dr = this.DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            columnCount = dr.GetInt32(0);
                        }
                    }
                }

                // When the flag is 0, the query reads the four averages and session counts from
                // PhoneInCompliance. Otherwise the fallback query selects NULL under the same four
                // names. Both result sets therefore carry the same column names, and one populate
                // call serves either schema.
                if (columnCount == 0)
                {
                    //Use Updated tables with extended columns
                    sqlSelectQuestion = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
                                    PhoneInCompliance.TotalTherapyHours,
                                    PhoneInCompliance.TotalSessions4Hours,
                                    PhoneInCompliance.TotalBlowerHours,
                                    PhoneInCompliance.Checksum,
                                    PhoneInCompliance.HumidifierSettings,
                                    PhoneInCompliance.TherapyStartDate,
		                            PhoneInCompliance.TherapyHours7DayAvg,
		                            PhoneInCompliance.TherapyHours30DayAvg,
		                            PhoneInCompliance.Sessions4HoursIn7Days,
		                            PhoneInCompliance.Sessions4HoursIn30Days 
                                FROM    Interaction WITH (NOLOCK)
                                        INNER JOIN PhoneInCompliance WITH (NOLOCK) ON Interaction.CompanyID = PhoneInCompliance.CompanyID
                                                                                AND Interaction.InteractionID = PhoneInCompliance.InteractionID
                                WHERE   Interaction.CompanyID = @CompanyID
                                ORDER BY PatientID,InteractionGUID ";
                }
                else
                {
                    //Use default columns
                    sqlSelectQuestion = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
                                    PhoneInCompliance.TotalTherapyHours,
                                    PhoneInCompliance.TotalSessions4Hours,
                                    PhoneInCompliance.TotalBlowerHours,
                                    PhoneInCompliance.Checksum,
                                    PhoneInCompliance.HumidifierSettings,
                                    PhoneInCompliance.TherapyStartDate,
                                    NULL AS TherapyHours7DayAvg, NULL AS TherapyHours30DayAvg, NULL AS Sessions4HoursIn7Days, NULL AS Sessions4HoursIn30Days
                                FROM    Interaction WITH (NOLOCK)
                                        INNER JOIN PhoneInCompliance WITH (NOLOCK) ON Interaction.CompanyID = PhoneInCompliance.CompanyID
                                                                                AND Interaction.InteractionID = PhoneInCompliance.InteractionID
                                WHERE   Interaction.CompanyID = @CompanyID
                                ORDER BY PatientID,InteractionGUID ";
                }

                // Both query variants join Interaction to PhoneInCompliance on company and
                // interaction ID, keep only the companyID argument, and order by patient and then
                // interaction GUID, so each patient's list comes out in GUID order.
                using (var cmd = this.DBEncore.CreateCommand(CommandType.Text, sqlSelectQuestion))
                {
                    // The probe and this query are separate commands. The flag only chose which
                    // query text is sent here.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    using (var dr = this.DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            var phoneInCompliance = new PhoneInComplianceDT();
                            var patientID = Utility.GetSafeInt(dr["PatientID"]);
                            // The same populate call reads both variants because their column
                            // names match.
                            phoneInCompliance = PopulatePhoneInCompliance(dr);

                            IList<PhoneInComplianceDT> patientPhoneInCompliances = null;
                            // Uses the same grouping as the other methods: the first row for a
                            // patient creates its list and later rows append to it.
                            var isExistPatientListedInDictionary = phoneInComplianceDictionary.TryGetValue(patientID, out patientPhoneInCompliances);

                            if (isExistPatientListedInDictionary)
                            {
                                phoneInComplianceDictionary[patientID].Add(phoneInCompliance);
                            }
                            else
                            {
                                patientPhoneInCompliances = new List<PhoneInComplianceDT>();
                                patientPhoneInCompliances.Add(phoneInCompliance);
                                phoneInComplianceDictionary.Add(new KeyValuePair<int, IList<PhoneInComplianceDT>>(patientID, patientPhoneInCompliances));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure in either the probe or the main query is wrapped here with the
                // companyID argument in the message.
                throw new DataAccessException("Unable to retrieve PhoneInCompliance for all patients in the company : " + companyID, ex);
            }
            finally
            {
                // Disconnects after both commands have finished, on success and on every exception
                // path.
                this.DBEncore.Disconnect();
            }
            // Returns an empty dictionary when the company has no phone-in compliance rows.
            return phoneInComplianceDictionary;
        }
    }
}
