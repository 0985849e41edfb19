/*
 * Reads one company's data for the EDI bulk export from SQL Server: insurance providers, patient
 * mappings, a patient count, patient notes and equipment prescriptions. Each method builds a
 * parameterized text command through DBEncore and binds @CompanyID. When only some rows are
 * wanted, it also binds a dbo.GenIDs table-valued parameter built from an ID list, then turns the
 * open reader into data containers with a Populate helper. Methods that take dbMajorVersion and
 * dbMinorVersion choose between two queries, because schema 2.3 and later adds a column the older
 * queries cannot select, and any other version throws. Failures are rethrown as
 * DataAccessException naming the company, and most methods call DBEncore.Disconnect in a finally
 * block, so the connection is released whether the read succeeds or not.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface.EPBulkExport;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.EDI.DataContainers.Types.Insurance;
using Encore.EDI.DataContainers.Types.Reminder;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        ///     Gets a list of insurance providers defined for the patients in the given Company ID.
        /// </summary>
        public IList<InsuranceProvider> GetAllInsuranceProviderDataContainers(int companyID, int dbMajorVersion,
                                                                              int dbMinorVersion)
        {
            // Holds the list from whichever version branch runs; every path out of the try either
            // returns that branch's result or throws, so this initial null is never what callers
            // receive.
            IList<InsuranceProvider> insuranceProviderDCList = null;

            // The try also covers version selection, so the unsupported-version
            // DataAccessException thrown at the end is caught below and rethrown inside a second
            // DataAccessException whose message names the company.
            try
            {
                //Database versions 2.1 and 2.2 have no "ExternalID" field for insurance providers.

                if (dbMajorVersion == 2)
                {
                    // Only minors 1 and 2 take this older branch. Version 2.0 matches neither this
                    // test nor the 2.3-and-later test below, so it ends at the unsupported-version
                    // throw. Example: 2.2 runs this query, 2.3 falls through to the next block,
                    // 2.0 throws.
                    if (dbMinorVersion == 1 || dbMinorVersion == 2)
                    {
                        // Providers are found through patients: the first half of the UNION
                        // matches each patient's InsuranceProviderID1, the second half
                        // InsuranceProviderID2. UNION drops duplicate rows, so a provider that is
                        // first for one patient and second for another comes back once. A provider
                        // no patient refers to, or one with no ContactInformation row in its own
                        // company, is not returned. WITH (NOLOCK) reads without shared locks, so
                        // uncommitted rows can be seen. The 17 columns here leave out ExternalID.
                        const string insuranceProiverCmdStr =
                            @"SELECT DISTINCT InsuranceProvider.Deleted, ContactInformation.Address1, ContactInformation.Address2,
		                                                         ContactInformation.AlternatePhone, ContactInformation.City, InsuranceProvider.ContactName,
		                                                         ContactInformation.Country, ContactInformation.Email, InsuranceProvider.InsuranceProviderGUID,
		                                                         ContactInformation.Fax, InsuranceProvider.LastUpdateTime, InsuranceProvider.Name,
		                                                         ContactInformation.PostalCode, ContactInformation.State, ContactInformation.URL,
		                                                         ContactInformation.WorkPhone, InsuranceProvider.PlanName
                                                                 FROM InsuranceProvider WITH (NOLOCK) 
	                                                             INNER JOIN Patient WITH (NOLOCK) ON Patient.InsuranceProviderID1 = InsuranceProvider.InsuranceProviderID
	                                                             INNER JOIN ContactInformation WITH (NOLOCK) ON InsuranceProvider.CompanyID = ContactInformation.CompanyID
	                                                             AND InsuranceProvider.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE InsuranceProvider.CompanyID = @CompanyID
                                                                 UNION
                                                                 SELECT DISTINCT InsuranceProvider.Deleted, ContactInformation.Address1, ContactInformation.Address2,
		                                                         ContactInformation.AlternatePhone, ContactInformation.City, InsuranceProvider.ContactName,
		                                                         ContactInformation.Country, ContactInformation.Email, InsuranceProvider.InsuranceProviderGUID,
		                                                         ContactInformation.Fax, InsuranceProvider.LastUpdateTime, InsuranceProvider.Name,
		                                                         ContactInformation.PostalCode, ContactInformation.State, ContactInformation.URL,
		                                                         ContactInformation.WorkPhone, InsuranceProvider.PlanName
                                                                 FROM InsuranceProvider WITH (NOLOCK) 
	                                                             INNER JOIN Patient WITH (NOLOCK) ON Patient.InsuranceProviderID2 = InsuranceProvider.InsuranceProviderID
	                                                             INNER JOIN ContactInformation WITH (NOLOCK) ON InsuranceProvider.CompanyID = ContactInformation.CompanyID
	                                                             AND InsuranceProvider.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE InsuranceProvider.CompanyID = @CompanyID";
                        // The using blocks dispose the reader and then the command before the
                        // finally block disconnects, so the reader is closed before the connection
                        // is released.
                        using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, insuranceProiverCmdStr))
                        {
                            // One @CompanyID binding serves both halves of the UNION; only the
                            // provider's CompanyID is filtered, while Patient rows are joined on
                            // the provider ID alone.
                            sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                            using (IDataReader dr = DBEncore.GetDataReader(sqlCommand))
                            {
                                // This branch pairs the column set without ExternalID with
                                // PopulateInsuranceProvider, and the 2.3+ branch pairs its
                                // ExternalID column set with PopulateInsuranceProvider2, so each
                                // helper must stay matched to its own query.
                                insuranceProviderDCList = PopulateInsuranceProvider(dr);
                            }
                        }

                        // Returning from inside the try still runs the finally block, so
                        // Disconnect happens after the list has been built.
                        return insuranceProviderDCList;
                    }
                }
                //From database version 2.3 on, both SELECT statements also retrieve the ExternalID of the insurance
                //provider, which is populated by a separate private method.

                if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    // Same UNION as the older branch with InsuranceProvider.ExternalID appended as
                    // the 18th column in both halves. The halves of a UNION must select the same
                    // number of columns in matching order, so a column change has to be made to
                    // both.
                    const string insuranceProiverCmdStr =
                        @"SELECT DISTINCT InsuranceProvider.Deleted, ContactInformation.Address1, ContactInformation.Address2,
		                                                         ContactInformation.AlternatePhone, ContactInformation.City, InsuranceProvider.ContactName,
		                                                         ContactInformation.Country, ContactInformation.Email, InsuranceProvider.InsuranceProviderGUID,
		                                                         ContactInformation.Fax, InsuranceProvider.LastUpdateTime, InsuranceProvider.Name,
		                                                         ContactInformation.PostalCode, ContactInformation.State, ContactInformation.URL,
		                                                         ContactInformation.WorkPhone, InsuranceProvider.PlanName, InsuranceProvider.ExternalID
                                                                 FROM InsuranceProvider WITH (NOLOCK) 
	                                                             INNER JOIN Patient WITH (NOLOCK) ON Patient.InsuranceProviderID1 = InsuranceProvider.InsuranceProviderID
	                                                             INNER JOIN ContactInformation WITH (NOLOCK) ON InsuranceProvider.CompanyID = ContactInformation.CompanyID
	                                                             AND InsuranceProvider.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE InsuranceProvider.CompanyID = @CompanyID
                                                                 UNION
                                                                 SELECT DISTINCT InsuranceProvider.Deleted, ContactInformation.Address1, ContactInformation.Address2,
		                                                         ContactInformation.AlternatePhone, ContactInformation.City, InsuranceProvider.ContactName,
		                                                         ContactInformation.Country, ContactInformation.Email, InsuranceProvider.InsuranceProviderGUID,
		                                                         ContactInformation.Fax, InsuranceProvider.LastUpdateTime, InsuranceProvider.Name,
		                                                         ContactInformation.PostalCode, ContactInformation.State, ContactInformation.URL,
		                                                         ContactInformation.WorkPhone, InsuranceProvider.PlanName, InsuranceProvider.ExternalID
                                                                 FROM InsuranceProvider WITH (NOLOCK) 
	                                                             INNER JOIN Patient WITH (NOLOCK) ON Patient.InsuranceProviderID2 = InsuranceProvider.InsuranceProviderID
	                                                             INNER JOIN ContactInformation WITH (NOLOCK) ON InsuranceProvider.CompanyID = ContactInformation.CompanyID
	                                                             AND InsuranceProvider.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE InsuranceProvider.CompanyID = @CompanyID";
                    using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, insuranceProiverCmdStr))
                    {
                        sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                        using (IDataReader dr = DBEncore.GetDataReader(sqlCommand))
                        {
                            // PopulateInsuranceProvider2 receives the 18-column reader that
                            // includes ExternalID.
                            insuranceProviderDCList = PopulateInsuranceProvider2(dr);
                        }
                    }

                    return insuranceProviderDCList;
                }

                // Reached for any version outside both ranges, for example major 1 or version 2.0.
                // The catch below catches this exception and keeps it as the inner exception of
                // the one it rethrows.
                throw new DataAccessException(
                    "Unsupported database version found while retrieving Insurance Providers");
            }
            catch (System.Exception ex)
            {
                // Every failure, including SQL errors and the unsupported-version case, leaves as
                // DataAccessException with the original kept as InnerException and the company ID
                // appended to the message.
                throw new DataAccessException(
                    "Unable to retrieve Insurance Provider list for company Id :" + companyID, ex);
            }
            finally
            {
                // Runs on every exit: after the return in either version branch and after the
                // rethrow in the catch.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        ///     Retrieves the insurance provider data containers for given list of insurance IDs.
        /// </summary>
        /// <param name="insuranceProviderIDs"></param>
        /// <param name="companyID"></param>
        /// <param name="dbMajorVersion"></param>
        /// <param name="dbMinorVersion"></param>
        /// <returns>The requested list of insurance providers.</returns>
        public IList<InsuranceProvider> GetInsuranceProviderDataContainers(IList<int> insuranceProviderIDs,
                                                                           int companyID, int dbMajorVersion,
                                                                           int dbMinorVersion)
        {
            IList<InsuranceProvider> insuranceProviderDCList = null;

            try
            {
                // Database versions 2.1 and 2.2 have no "ExternalID" field for insurance providers.
                if (dbMajorVersion == 2)
                {
                    // Same version split as GetAllInsuranceProviderDataContainers: 2.1 and 2.2
                    // here, 2.3 and later below, anything else throws.
                    if (dbMinorVersion == 1 || dbMinorVersion == 2)
                    {
                        // The requested IDs are turned into a DataTable and sent as the
                        // @InsuranceIDs table-valued parameter of type dbo.GenIDs, which the query
                        // joins on its ID column.
                        DataTable insuranceProviderIDsTable = Utility.GetTableFromIDS(insuranceProviderIDs, "Offices",
                                                                                      "ID");

                        // Unlike the company-wide query, providers are selected by ID rather than
                        // through patients, so a requested provider that no patient uses is still
                        // returned. An ID from another company, or a provider without a
                        // ContactInformation row in its own company, yields no row. DISTINCT
                        // collapses the identical rows that duplicate IDs in the list would
                        // produce. There is no ORDER BY, so the result need not follow the order
                        // of the input IDs.
                        const string insuranceProviderCmdStr =
                            @"SELECT DISTINCT InsuranceProvider.Deleted, ContactInformation.Address1,
		                                                         ContactInformation.Address2, ContactInformation.AlternatePhone,
		                                                         ContactInformation.City, InsuranceProvider.ContactName, ContactInformation.Country, 
		                                                         ContactInformation.Email, InsuranceProvider.InsuranceProviderGUID,
		                                                         ContactInformation.Fax, InsuranceProvider.LastUpdateTime,
		                                                         InsuranceProvider.Name, ContactInformation.PostalCode,
		                                                         ContactInformation.State, ContactInformation.URL, ContactInformation.WorkPhone, InsuranceProvider.PlanName
                                                                 FROM InsuranceProvider  WITH (NOLOCK) 
	                                                             INNER JOIN @InsuranceIDs insuranceIDtable  ON insuranceIDtable.[ID] = InsuranceProvider.InsuranceProviderID 
	                                                             INNER JOIN ContactInformation  WITH (NOLOCK) ON InsuranceProvider.CompanyID = ContactInformation.CompanyID
	                                                             AND InsuranceProvider.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE InsuranceProvider.CompanyID = @CompanyID";

                        using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, insuranceProviderCmdStr))
                        {
                            sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                            // Both parameters must be bound before the reader opens. The
                            // table-valued parameter is typed by the name dbo.GenIDs, which must
                            // exist as a user-defined table type in the database.
                            sqlCommand.AddInParameter("@InsuranceIDs", "dbo.GenIDs", insuranceProviderIDsTable);
                            using (IDataReader dr = DBEncore.GetDataReader(sqlCommand))
                            {
                                // This query has the older 17-column shape, so it goes to the
                                // older populate helper.
                                insuranceProviderDCList = PopulateInsuranceProvider(dr);
                            }
                        }
                        return insuranceProviderDCList;
                    }
                }
                //From database version 2.3 on, the SELECT statement also retrieves the ExternalID of the insurance
                //provider, which is populated by a separate private method.
                if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    // The ID table is built inside each branch, after the version check, so an
                    // unsupported version throws before any table is built.
                    DataTable insuranceProviderIDsTable = Utility.GetTableFromIDS(insuranceProviderIDs, "Offices", "ID");

                    // Same query as the 2.1/2.2 branch with InsuranceProvider.ExternalID appended
                    // as the last column.
                    const string insuranceProviderCmdStr =
                        @"SELECT DISTINCT InsuranceProvider.Deleted, ContactInformation.Address1,
		                                                         ContactInformation.Address2, ContactInformation.AlternatePhone,
		                                                         ContactInformation.City, InsuranceProvider.ContactName, ContactInformation.Country, 
		                                                         ContactInformation.Email, InsuranceProvider.InsuranceProviderGUID,
		                                                         ContactInformation.Fax, InsuranceProvider.LastUpdateTime, InsuranceProvider.Name,
                                                                 ContactInformation.PostalCode, ContactInformation.State, ContactInformation.URL,
                                                                 ContactInformation.WorkPhone, InsuranceProvider.PlanName, InsuranceProvider.ExternalID
                                                                 FROM InsuranceProvider  WITH (NOLOCK) 
	                                                             INNER JOIN @InsuranceIDs insuranceIDtable  ON insuranceIDtable.[ID] = InsuranceProvider.InsuranceProviderID 
	                                                             INNER JOIN ContactInformation  WITH (NOLOCK) ON InsuranceProvider.CompanyID = ContactInformation.CompanyID
	                                                             AND InsuranceProvider.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE InsuranceProvider.CompanyID = @CompanyID";

                    using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, insuranceProviderCmdStr))
                    {
                        sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        sqlCommand.AddInParameter("@InsuranceIDs", "dbo.GenIDs", insuranceProviderIDsTable);
                        using (IDataReader dr = DBEncore.GetDataReader(sqlCommand))
                        {
                            // Paired with the ExternalID query, as in the company-wide method.
                            insuranceProviderDCList = PopulateInsuranceProvider2(dr);
                        }
                    }
                    return insuranceProviderDCList;
                }
                // As in the company-wide method, this exception is caught by the catch below and
                // rewrapped, so callers see the catch's message with this one as the inner
                // exception.
                throw new DataAccessException(
                    "Unsupported database version found while retrieving Patient Contact Interactions");
            }
            catch (System.Exception ex)
            {
                // The caller receives the company ID in the message and the original failure as
                // InnerException.
                throw new DataAccessException(
                    "Unable to retrieve insurance provider data container list for company Id :" + companyID, ex);
            }
            finally
            {
                // Disconnects after either return and after the rethrow.
                DBEncore.Disconnect();
            }
        }


        /// <summary>
        /// For each requested patient in the company, returns the identifiers used to map that
        /// patient: PatientID, the person's GUID exposed as PatientGUID, the name parts, the
        /// Deleted flag, PatientUUID, the office GUID and the clinician's GUID.
        /// PopulatePatientMapping turns the rows into containers.
        /// </summary>
        public IList<PatientMapping> GetPatientMappingList(IList<int> patientIDs, int companyID)
        {
            IList<PatientMapping> patientMappings = null;
            try
            {
                // The same ID is matched against Person.PersonID and then Patient.PatientID, as
                // the query's Person-to-Patient join states, so each requested ID names both the
                // person and the patient.
                DataTable requestedPatientIDs = Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                // A requested ID yields a row only if that person has an Office row and a Patient
                // row in the company; @CompanyID filters both Person and Patient. Person2 is a
                // second alias of Person used only for the clinician, joined with LEFT OUTER JOIN,
                // so a patient whose ClinicianID matches no person still appears with
                // ClinicianGUID NULL.
                const string patientMappingCmdStr =
                    @"SELECT DISTINCT dbo.Patient.PatientID, dbo.Person.PersonGUID as PatientGUID,
                                                                 dbo.Person.FirstName, dbo.Person.LastName, dbo.Person.MiddleName,
			                                                     dbo.Person.Deleted, dbo.Patient.PatientUUID, dbo.Office.OfficeGUID,
                                                                 Person2.PersonGUID AS ClinicianGUID
                                                                 FROM Person WITH (NOLOCK)
			                                                     INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Person.PersonID
                                                                 INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID
                                                                 INNER JOIN dbo.Patient WITH (NOLOCK) ON Person.PersonID = dbo.Patient.PatientID
                                                                 AND Patient.CompanyID = @CompanyID
                                                                 LEFT OUTER JOIN dbo.Person Person2 WITH (NOLOCK) ON dbo.Patient.ClinicianID = Person2.PersonID
                                                                 WHERE Person.CompanyID = @CompanyID";

                using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, patientMappingCmdStr))
                {
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // @PatientIDs carries the requested IDs as a dbo.GenIDs table; IDs not found
                    // in the company simply produce no row.
                    sqlCommand.AddInParameter("@PatientIDs", "dbo.GenIDs", requestedPatientIDs);

                    using (IDataReader dr = DBEncore.GetDataReader(sqlCommand))
                    {
                        // The reader is handed over while open; the using block closes it once
                        // PopulatePatientMapping returns.
                        patientMappings = PopulatePatientMapping(dr);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Query and population failures both leave as DataAccessException with the
                // original as InnerException.
                throw new DataAccessException(
                    "Unable to retrieve patient mapping list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            // Returned after the finally block has disconnected; the value is whatever
            // PopulatePatientMapping produced.
            return patientMappings;
        }

        /// <summary>
        ///     Returns the count of patients in the given company.
        /// </summary>
        /// <returns>patient count.</returns>
        public int GetExpressMappingPatientCount(int companyID)
        {
            int patientCount = 0;
            try
            {
                // The count comes back through an output parameter rather than a result set: the
                // statement assigns COUNT(PatientID) to @PatientCount, so ExecuteNonQuery is
                // enough and no reader is opened. COUNT gives 0 for a company with no patients and
                // counts only rows whose PatientID is not NULL.
                const string patientCountStr =
                    @"SELECT @PatientCount = COUNT(PatientID) 
                                                                 FROM Patient WITH (NOLOCK) WHERE CompanyID = @CompanyID";

                using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, patientCountStr))
                {
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // Declared as a 4-byte int to match the SQL INT it receives, and added before
                    // execution so SQL Server has a parameter to assign.
                    sqlCommand.AddOutParameter("@PatientCount", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(sqlCommand);
                    // Output values are available only after ExecuteNonQuery completes; GetSafeInt
                    // turns the returned object into the int result.
                    patientCount = Utility.GetSafeInt(sqlCommand.GetParameterValue("@PatientCount"));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown as DataAccessException naming the company, with the
                // original as InnerException.
                throw new DataAccessException(
                    "Unable to retrieve express mapping patient count for company Id :" + companyID, ex);
            }
            return patientCount;
        }

        /// <summary>
        ///     Method to Get the list of notes associated with all patients.
        /// </summary>
        /// <param name="companyID"> Company whose patients' notes are retrieved</param>
        /// <returns> Dictionary of notes per patient ID</returns> 
        public IDictionary<int, IList<NoteDT>> GetNotes(int companyID)
        {
            // Created before the query, so a company with no notes gets an empty dictionary rather
            // than null, and patients without notes have no key at all.
            IDictionary<int, IList<NoteDT>> notesList = new Dictionary<int, IList<NoteDT>>();
            try
            {
                // Collect the Notes related to Patients
                const string notesCmdStr = @"SELECT  DISTINCT Notes.PatientID,
					                NoteTypeID,
					                Person1.PersonGUID AS toUserGuid,
					                Person2.PersonGUID as FromUserGuid,
					                NoteText,
					                Notes.DateCreated,
					                NoteGUID
                                FROM Notes WITH (NOLOCK)
	                                INNER JOIN Patient WITH (NOLOCK)ON Notes.PatientID = Patient.PatientID
												                                AND Patient.CompanyID = @CompanyID
                                LEFT OUTER JOIN Person Person1 WITH (NOLOCK) ON Person1.PersonID = Notes.ToUserID AND Notes.ToUserID <> -1
                                LEFT OUTER JOIN Person Person2 WITH (NOLOCK) ON Person2.PersonID = Notes.FromUserId AND Notes.FromUserID <> -1";

                // The query joins Notes to Patient to keep only the company's patients. The two
                // Person aliases turn the recipient and sender IDs into GUIDs, and a ToUserID or
                // FromUserID of -1 is kept out of its join, so that GUID comes back NULL while the
                // note itself is still returned. With no ORDER BY, notes arrive in no guaranteed
                // order.
                using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, notesCmdStr))
                {
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader dr = DBEncore.GetDataReader(sqlCommand))
                    {
                        // Each row is one note, and notes are grouped into per-patient lists as
                        // they are read.
                        while (dr.Read())
                        {
                            int patientId = Utility.GetSafeInt(dr["PatientID"]);

                            // PatientID has already been read for the dictionary key; PopulateNote
                            // builds the note from the same current row.
                            NoteDT noteDt = PopulateNote(dr);

                            IList<NoteDT> patientNotes;
                            // A patient's first note creates its list, and later notes append to
                            // it. Example: rows for patients 7, 9, 7 give {7: [first, third], 9:
                            // [second]}.
                            if (notesList.TryGetValue(patientId, out patientNotes))
                            {
                                // The indexer returns the same list TryGetValue just found, so
                                // this appends to the list stored in the dictionary.
                                notesList[patientId].Add(noteDt);
                            }
                            else
                            {
                                patientNotes = new List<NoteDT>();
                                patientNotes.Add(noteDt);
                                // Added through the KeyValuePair overload that Dictionary gets
                                // from ICollection. TryGetValue has just failed, so the key is
                                // absent and Add cannot hit a duplicate.
                                notesList.Add(new KeyValuePair<int, IList<NoteDT>>(patientId, patientNotes));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures leave as DataAccessException naming the company, with the original as
                // InnerException.
                throw new DataAccessException(
                    "Unable to retrieve Notes for all patients in the company : " + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            // Returned after the finally block has disconnected.
            return notesList;
        }

        /// <summary>
        ///     Method to Get the list of notes associated with the given patients.
        /// </summary>
        /// <param name="patientIDS"> </param>
        /// <returns> Dictionary of notes per patient ID</returns> 
        public IDictionary<int, IList<NoteDT>> GetNotes(IList<int> patientIDS)
        {
            // Starts empty, so requested patients with no notes, or outside the company, are
            // missing from the result rather than mapped to empty lists.
            IDictionary<int, IList<NoteDT>> notesList = new Dictionary<int, IList<NoteDT>>();

            try
            {
                // Collect the Notes related to Patients
                const string notesCmdStr = @"SELECT  DISTINCT Notes.PatientID,
					                    NoteTypeID,
					                    Person1.PersonGUID AS toUserGuid,
					                    Person2.PersonGUID as FromUserGuid,
					                    NoteText,
					                    Notes.DateCreated,
					                    NoteGUID
	                                FROM Notes WITH (NOLOCK)
                                        JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Notes.PatientID
		                                JOIN Patient WITH (NOLOCK)ON patientIDtable.ID = Patient.PatientID
													                                AND Patient.CompanyID = @CompanyID
		                                LEFT OUTER JOIN Person Person1 WITH (NOLOCK) ON Person1.PersonID = Notes.toUserID
		                                LEFT OUTER JOIN Person Person2 WITH (NOLOCK) ON Person2.PersonID = Notes.FromUserId";

                // Built after the query text and before the command, and sent as the @PatientIDs
                // table-valued parameter.
                DataTable requestedPatientIDs = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                // Unlike the company-wide overload, the ID table limits Notes to the requested
                // patients, and the Patient join keeps only those in the company. The Person joins
                // here have no -1 condition, so a sender or recipient GUID is NULL whenever no
                // Person row matches.
                using (var sqlCommand = DBEncore.CreateCommand(CommandType.Text, notesCmdStr))
                {
                    // This overload takes no company argument, so @CompanyID comes from the
                    // class's CompanyID member; that member must hold the intended company before
                    // the call, and the error message below reports it too.
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    sqlCommand.AddInParameter("@PatientIDs", "dbo.GenIDs", requestedPatientIDs);


                    using (IDataReader dr = DBEncore.GetDataReader(sqlCommand))
                    {
                        // Same grouping loop as the company-wide overload: one list per PatientID,
                        // filled in reader order.
                        while (dr.Read())
                        {
                            int patientId = Utility.GetSafeInt(dr["PatientID"]);

                            NoteDT noteDt = PopulateNote(dr);

                            IList<NoteDT> patientNotes;
                            if (notesList.TryGetValue(patientId, out patientNotes))
                            {
                                notesList[patientId].Add(noteDt);
                            }
                            else
                            {
                                patientNotes = new List<NoteDT>();
                                patientNotes.Add(noteDt);
                                // Reached only for a patient's first note, so the key is not yet
                                // present.
                                notesList.Add(new KeyValuePair<int, IList<NoteDT>>(patientId, patientNotes));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Wrapped with the company from the same CompanyID member used for the query.
                throw new DataAccessException(
                    "Unable to retrieve notes for a list of patients in the company : " + CompanyID, ex);
            }
            finally
            {
                // Disconnects after both success and failure.
                DBEncore.Disconnect();
            }
            return notesList;
        }

        /// <summary>
        ///     Method to Get accessory prescriptions
        /// </summary>
        /// <param name="companyID">Company ID for which the report needs to be generated</param>
        /// <param name="dbMajorVersion">DB major version</param>
        /// <param name="dbMinorVersion">DB minor version</param>
        /// <returns> Dictionary of list of Patient's accessory Prescriptions</returns>
        public IDictionary<int, IList<AccessoryPrescriptionDT>> GetEquipmentPrescriptions(int companyID,
                                                                                          int dbMajorVersion,
                                                                                          int dbMinorVersion)
        {
            // Keyed by patient ID; a patient appears only if at least one prescription row was
            // read for them.
            IDictionary<int, IList<AccessoryPrescriptionDT>> equipPrescList =
                new Dictionary<int, IList<AccessoryPrescriptionDT>>();

            // Declared outside the loops and overwritten on every row before it is stored.
            AccessoryPrescriptionDT equipPresc = null;

            try
            {
                // Populate the accessory prescriptions
                // Database versions 2.1 and 2.2 have no "EquipmentGUID" field in the query.
                if (dbMajorVersion == 2)
                {
                    // Same version split: 2.1 and 2.2 use the query without
                    // Equipment.EquipmentGUID, 2.3 and later use the one with it, and any other
                    // version throws.
                    if (dbMinorVersion == 1 || dbMinorVersion == 2)
                    {
                        // Each row is one prescription attached to one of the company's
                        // interactions. The Person join needs the patient's Person row to be in
                        // the same company as the interaction. CreatedByPersonGuid and
                        // PrescribedByGuid come from scalar subqueries, which give NULL when no
                        // Person matches. ORDER BY InteractionGUID fills each patient's list in
                        // InteractionGUID order.
                        const string prescriptionCmdStr = @"  SELECT	DISTINCT Interaction.PatientID,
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
                                         INNER JOIN dbo.Person WITH (NOLOCK)
                                                             ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                                                AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                        INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                            ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                        INNER JOIN dbo.Equipment WITH (NOLOCK)
                                                             ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                 WHERE   dbo.Interaction.CompanyID = @CompanyID
                                ORDER BY  Interaction.InteractionGUID";

                        using (
                            var sqlPrescriptionCommand = DBEncore.CreateCommand(CommandType.Text, prescriptionCmdStr))
                        {
                            sqlPrescriptionCommand.AddInParameter("@CompanyID", SqlDbType.Int,
                                                                  companyID);

                            using (IDataReader dr = DBEncore.GetDataReader(sqlPrescriptionCommand))
                            {
                                // Groups rows into one list per PatientID while keeping the
                                // query's InteractionGUID order inside each list.
                                while (dr.Read())
                                {
                                    // PatientID keys the dictionary; PopulateAccessoryPrescription
                                    // builds the container from the same row's 11-column shape.
                                    int patientID = Utility.GetSafeInt(dr["PatientID"]);

                                    equipPresc = PopulateAccessoryPrescription(dr);

                                    IList<AccessoryPrescriptionDT> accPrescs = null;
                                    // Example: rows in InteractionGUID order for patients 4, 8, 4
                                    // give {4: [first, third], 8: [second]}.
                                    if (equipPrescList.TryGetValue(patientID, out accPrescs))
                                    {
                                        equipPrescList[patientID].Add(equipPresc);
                                    }
                                    else
                                    {
                                        accPrescs = new List<AccessoryPrescriptionDT>();
                                        accPrescs.Add(equipPresc);
                                        // Reached only for a patient's first prescription, so the
                                        // key cannot already exist.
                                        equipPrescList.Add(new KeyValuePair<int, IList<AccessoryPrescriptionDT>>(
                                                               patientID, accPrescs));
                                    }
                                }
                            }
                        }
                        // Returning inside the try still runs the finally block and its
                        // Disconnect.
                        return equipPrescList;
                    }
                }
                //From database version 2.3 on, the SELECT statement also retrieves the EquipmentGUID field,
                //which is populated by a separate private method in addition to the other fields of the
                //prescription container.
                if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    // Same as the older query except for Equipment.EquipmentGUID as the 12th
                    // column; both feed the same dictionary shape, so other changes must be made
                    // to both.
                    const string prescriptionCmdStr = @"  SELECT	DISTINCT Interaction.PatientID,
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
                                         INNER JOIN dbo.Person WITH (NOLOCK)
                                                             ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                                                AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                        INNER JOIN dbo.Prescriptions WITH (NOLOCK)
                                            ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                        INNER JOIN dbo.Equipment WITH (NOLOCK)
                                                             ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                 WHERE   dbo.Interaction.CompanyID = @CompanyID
                                ORDER BY  Interaction.InteractionGUID";

                    using (var sqlPrescriptionCommand = DBEncore.CreateCommand(CommandType.Text, prescriptionCmdStr))
                    {
                        sqlPrescriptionCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                        using (IDataReader dr = DBEncore.GetDataReader(sqlPrescriptionCommand))
                        {
                            while (dr.Read())
                            {
                                int patientID = Utility.GetSafeInt(dr["PatientID"]);

                                // PopulateAccessoryPrescription2 is paired with the 12-column
                                // query, as the older helper is with the 11-column one.
                                equipPresc = PopulateAccessoryPrescription2(dr);

                                IList<AccessoryPrescriptionDT> accPrescs = null;
                                // Same first-row-creates, later-rows-append grouping as the older
                                // branch.
                                if (equipPrescList.TryGetValue(patientID, out accPrescs))
                                {
                                    equipPrescList[patientID].Add(equipPresc);
                                }
                                else
                                {
                                    accPrescs = new List<AccessoryPrescriptionDT>();
                                    accPrescs.Add(equipPresc);
                                    equipPrescList.Add(
                                        new KeyValuePair<int, IList<AccessoryPrescriptionDT>>(patientID, accPrescs));
                                }
                            }
                        }
                    }

                    return equipPrescList;
                }

                // Reached for versions outside both ranges; the catch below rewraps it with the
                // company ID.
                throw new DataAccessException(
                    "Unsupported database version found while retrieving Equipment Interactions");
            }
            catch (System.Exception ex)
            {
                // All failures leave as DataAccessException with the original as InnerException.
                throw new DataAccessException(
                    "Unable to retrieve the accessory prescriptions for all the patients in company : " + companyID,
                    ex);
            }
            finally
            {
                // Runs after either return and after the rethrow.
                DBEncore.Disconnect();
            }
        }
    }
}
