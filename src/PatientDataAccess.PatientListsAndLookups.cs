/*
 * Runs stored procedures through DBEncore for patient lookups, search lists and inserts, and maps
 * the results into PatientBrief, PatientUsage, PhysicianSearchResult, GenericListItem and Patient
 * objects. Each method builds one command with named parameters and gets its result in one of
 * three ways: rows from a reader or table, output parameters after ExecuteNonQuery, or a single
 * scalar. Any failure is rethrown as a DataAccessException that carries the original exception.
 * The GetPatientList overloads chain down to the virtual ten-argument version, and the scope-count
 * overload calls it five times: once for rows and four times in counts-only mode. Both
 * InsertPatient overloads write the new identity back into the given Patient before calling
 * OnPatientCreated.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;

using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

#endregion

namespace Encore.DAL.SQLServer
{
    public partial class PatientDataAccess : DALBase, Interface.IPatientDataAccess
    {
        /// <summary>
        /// Get a patient listing using the given clinician's Id
        /// </summary>
        /// <param name="clinicianId">The clinician Id</param>
        /// <param name="filter">The filter type</param>
        /// <returns>A list of patient briefs</returns>
        public IList<PatientBrief> GetPatientBriefByClinician(int clinicianId, PatientBriefFilterType filter)
        {
            // Starts empty, so a clinician with no matching patients gets an empty list rather
            // than null.
            IList<PatientBrief> patients = new List<PatientBrief>();
            // These three locals are reused across rows, but a new PatientBrief is built on each
            // pass, so every list entry is a separate object.
            int _patientId;
            Guid _personGuid;
            PatientBrief _briefPatient;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientBriefByClinician"))
                {
                    // The current Username goes with the clinician id to the procedure.
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@ClinicianID", SqlDbType.Int, clinicianId);
                    // The filter is sent as its numeric enum value in text form, so a member whose
                    // underlying value is 2 is sent as "2". The GetPatientList methods send enum
                    // names instead.
                    cmd.AddInParameter ("@filter", SqlDbType.NVarChar, ((int)filter).ToString());
                    // The reader is disposed at the end of this block, before the finally block
                    // calls Disconnect.
                    using(var dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            // Columns are read by name, so a column the procedure no longer
                            // returns makes the read fail, and the catch below reports it as a
                            // DataAccessException.
                            _patientId = Utility.GetSafeInt(dataReader["PatientID"]);
                            _personGuid = Utility.GetSafeGuid(dataReader["PersonGUID"]);
                            _briefPatient = new PatientBrief(_patientId, _personGuid);
                            // Column names and property names do not match one to one, for example
                            // "AHI" feeds HasAHINotification and "AHITrend" feeds
                            // HasChangeinAHINotifications, so check this map when the procedure's
                            // columns change.
                            _briefPatient.HasLowHoursOfUseNotification = Utility.GetSafeBoolean(dataReader["LowHoursOfUse"]);
                            _briefPatient.FirstName = Utility.GetSafeString(dataReader["FirstName"]);
                            _briefPatient.HasDiscontinuedTherapy = Utility.GetSafeBoolean(dataReader["HasDiscontinuedTherapy"]);
                            _briefPatient.HasAHINotification = Utility.GetSafeBoolean(dataReader["AHI"]);
                            _briefPatient.HasChangeinAHINotifications = Utility.GetSafeBoolean(dataReader["AHITrend"]);
                            _briefPatient.HasCMSComplianceNotifications = Utility.GetSafeBoolean(dataReader["CMSComplianceAchievedNotification"]);
                            _briefPatient.IsActive = Utility.GetSafeBoolean(dataReader["Active"]);
                            _briefPatient.LastName = Utility.GetSafeString(dataReader["LastName"]);
                            _briefPatient.LateReminderID = Utility.GetSafeInt(dataReader["LateReminderID"]);
                            // The reminder's text column is stored in LateReminderType, while its
                            // id goes to LateReminderID above.
                            _briefPatient.LateReminderType = Utility.GetSafeString(dataReader["LateReminderText"]);
                            _briefPatient.HasNotEnoughDaysOfUseNotification = Utility.GetSafeBoolean(dataReader["NotEnoughDaysOfUse"]);
                            _briefPatient.HasClearAirwayApneaIndexNotification = Utility.GetSafeBoolean(dataReader["ClearAirwayApneaIndex"]);
                            _briefPatient.HasChangeinClearAirwayApneaIndexNotifications = Utility.GetSafeBoolean(dataReader["ClearAirwayApneaIndexTrend"]);
                            _briefPatient.HasLeakNotification = Utility.GetSafeBoolean(dataReader["Leak"]);
                            _briefPatient.HasPeriodicBreathingNotification = Utility.GetSafeBoolean(dataReader["PeriodicBreathing"]);
                            _briefPatient.HasChangeinPeriodicBreathingNotifications = Utility.GetSafeBoolean(dataReader["PeriodicBreathingTrend"]);
                            _briefPatient.HasPatientTriggeredBreathNotifications = Utility.GetSafeBoolean(dataReader["PatientTriggeredBreathsThreshold"]);
                            _briefPatient.HasChangeinPatientTriggeredBreathNotifications = Utility.GetSafeBoolean(dataReader["PatientTriggeredBreathsTrend"]);
                            _briefPatient.HasRespiratoryRateNotifications = Utility.GetSafeBoolean(dataReader["RespiratoryRateThreshold"]);
                            _briefPatient.HasChangeinRespiratoryRateNotifications = Utility.GetSafeBoolean(dataReader["RespiratoryRateTrend"]);
                            _briefPatient.HasTidalVolumeNotifications = Utility.GetSafeBoolean(dataReader["TidalVolumeThreshold"]);
                            _briefPatient.HasChangeinTidalVolumeNotifications = Utility.GetSafeBoolean(dataReader["TidalVolumeTrend"]);
                            _briefPatient.HasMinuteVentilationNotifications = Utility.GetSafeBoolean(dataReader["MinuteVentilationThreshold"]);
                            _briefPatient.HasChangeinMinuteVentilationNotifications = Utility.GetSafeBoolean(dataReader["MinuteVentilationTrend"]);
                            _briefPatient.HasExcessivePressureNotifications = Utility.GetSafeBoolean(dataReader["ExcessivePressureThreshold"]);
                            // Kept as a string because the same column is the company's own
                            // patient identifier, not the numeric PatientID.
                            _briefPatient.PatientUUID = Utility.GetSafeString(dataReader["PatientUUID"]);
                            _briefPatient.HasOximetryDataAvailableNotification = Utility.GetSafeBoolean(dataReader["OximetryDataAvailable"]);

                            // Rows are appended in the order the reader returns them; no sorting
                            // happens here.
                            patients.Add(_briefPatient);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure part way through the rows discards the partial list, since the
                // exception replaces the return.
                throw new DataAccessException("Could not retrieve brief patient information. ", ex);
            }
            finally
            {
                // Runs on success and on failure, after the using blocks have already disposed the
                // reader and the command.
                DBEncore.Disconnect();
            }

            return patients;
        }

        /// <summary>
        /// Get a patient's ID using the given patient guid Id
        /// </summary>
        /// <param name="patientGuid">The patient guid Id</param>
        /// <returns>The patient's ID</returns>
        public int GetPatientIDByGuid(Guid patientGuid)
        {
            // This 0 is always replaced on the path that returns, because any failure is rethrown
            // instead of falling through to the return.
            int patientId = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientIDByGUID"))
                {
                    cmd.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, patientGuid);
                    // The output parameter is sized 4 bytes to hold an Int.
                    cmd.AddOutParameter("@PatientID", SqlDbType.Int, 4);
                        
                    // ExecuteNonQuery is enough here because the id comes back only through the
                    // output parameter, not as a result set.
                    DBEncore.ExecuteNonQuery(cmd);

                    // Added as "@PatientID" and read back as "PatientID" without the @ prefix;
                    // every output read in this class uses that naming.
                    patientId = Utility.GetSafeInt(cmd.GetParameterValue("PatientID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve patient ID for patient guid " + patientGuid.ToString(), ex);
            }

            return patientId;
        }

        /// <summary>
        /// Get a patient's GUID Id using the given patient ID
        /// </summary>
        /// <param name="patientID">The patient ID</param>
        /// <returns>The patient's GUID</returns>
        public Guid GetPatientGUIDByID(int patientID)
        {
            // Like the id lookup above, Guid.Empty is replaced on every path that returns, since
            // failures are rethrown.
            Guid patientGuid = Guid.Empty;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientGUIDByID"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // The uniqueidentifier output is sized 16 bytes, the size of a Guid.
                    cmd.AddOutParameter("@PatientGUID", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);

                    // The value comes only from the output parameter filled by the procedure.
                    patientGuid = Utility.GetSafeGuid(cmd.GetParameterValue("PatientGUID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve patient GUID for patient ID " + patientID.ToString(), ex);
            }

            return patientGuid;
        }

        /// <summary>
        /// Looks up the company that owns a patient through the GetCompanyIDByPatient output
        /// parameter. Unlike most lookups here it sends no Username.
        /// </summary>
        public int GetPatientCompanyId(int patientId)
        {
            int companyId = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyIDByPatient"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddOutParameter("@CompanyID", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    // Failures are rethrown, so the initial 0 never reaches the caller through an
                    // exception path.
                    companyId = Utility.GetSafeInt(cmd.GetParameterValue("CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve company ID for patient " + patientId.ToString(), ex);
            }

            return companyId;
        }

        /// <summary>
        /// Get the list of patients for the clinician using the given search type and the filter type
        /// and filter value to further restrict the list
        /// </summary>
        /// <param name="searchType">The search type</param>
        /// <param name="filterType">The filter type</param>
        /// <param name="filterValue">The filter value</param>
        /// <returns>The list of patient usages</returns>
        public IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, object filterValue, out IDictionary<PatientSearchType, int> scopeCounts)
        {
            // Receives the full row list from the first inner call; scopeCounts is assigned before
            // the try because it is an out parameter.
            IList<PatientUsage> patientUsageList = new List<PatientUsage>();
            // The four counts-only calls below return empty lists, so this list never holds rows;
            // only their scopeCount outputs are kept.
            IList<PatientUsage> tempUsageList = new List<PatientUsage>();
            scopeCounts = new Dictionary<PatientSearchType, int>();

            // Receives the page count from each inner call, which this method does not use.
            int bogusValue;
            int scopeCount;
            // Page 1 with a page size of Int32.MaxValue asks the procedure for every matching row
            // in one page.
            int bogusPage = 1;
            int bogusPageSize = Int32.MaxValue;
            // The order is fixed to FullName ascending; callers of this overload cannot change it.
            string bogusOrderBy = "FullName";
            string bogusSortOrder = "Ascending";
            // False for the first call so rows are read; it is set to true before the count calls.
            bool retrieveCountsOnly = false;

            // A null filter becomes an empty string so the ToString calls below and the error
            // message do not hit a null.
            if (filterValue == null)
            {
                filterValue = string.Empty;
            }
            
            try
            {
                // The main search uses the caller's searchType. Its record count lands in
                // scopeCount but is overwritten by the next call, so it is not returned.
                patientUsageList = GetPatientList(searchType, filterType, filterValue.ToString(), 
                    bogusPage, bogusPageSize, bogusOrderBy,
                    bogusSortOrder, retrieveCountsOnly,
                    out bogusValue, out scopeCount);

                //low hours of use
                retrieveCountsOnly = true;
                        
                // Counts-only call for LowHoursOfUse with the same filter, whatever searchType the
                // caller asked for.
                tempUsageList = GetPatientList(PatientSearchType.LowHoursOfUse, filterType, filterValue.ToString(),
                    bogusPage, bogusPageSize, bogusOrderBy,
                    bogusSortOrder, retrieveCountsOnly,
                    out bogusValue, out scopeCount);

                // The dictionary is new on each call and each key is added once, so Add cannot hit
                // a duplicate key here.
                scopeCounts.Add(PatientSearchType.LowHoursOfUse, scopeCount);
                
                // The cleared list is already empty from a counts-only call; the next call
                // replaces it with a new one.
                tempUsageList.Clear();

                //Bad Signal
                tempUsageList = GetPatientList(PatientSearchType.BadSignal, filterType,
                filterValue.ToString(),
                bogusPage, bogusPageSize, bogusOrderBy,
                bogusSortOrder, retrieveCountsOnly,
                out bogusValue, out scopeCount);

                // The BadSignal count is stored the same way, from the scopeCount of its
                // counts-only call.
                scopeCounts.Add(PatientSearchType.BadSignal, scopeCount);
                tempUsageList.Clear();

                //Not Enough Days Of Use
                tempUsageList = GetPatientList(PatientSearchType.NotEnoughDaysOfUse, filterType,
                filterValue.ToString(),
                bogusPage, bogusPageSize, bogusOrderBy,
                bogusSortOrder, retrieveCountsOnly,
                out bogusValue, out scopeCount);

                // Third count entry, for NotEnoughDaysOfUse.
                scopeCounts.Add(PatientSearchType.NotEnoughDaysOfUse, scopeCount);
                tempUsageList.Clear();

                //Therapy Discontinued
                tempUsageList = GetPatientList(PatientSearchType.TherapyDiscontinued, filterType,
                filterValue.ToString(),
                bogusPage, bogusPageSize, bogusOrderBy,
                bogusSortOrder, retrieveCountsOnly,
                out bogusValue, out scopeCount);

                // Fourth and last count entry, so a successful call always returns exactly these
                // four keys: LowHoursOfUse, BadSignal, NotEnoughDaysOfUse and TherapyDiscontinued.
                scopeCounts.Add(PatientSearchType.TherapyDiscontinued, scopeCount);
                tempUsageList.Clear();
            }
            catch (System.Exception ex)
            {
                // The inner calls already wrap their failures in DataAccessException, so an error
                // here arrives wrapped twice, each layer naming the search type and filter.
                throw new DataAccessException("Could not retrieve patient list " +
                    "SearchType: " + searchType.ToString() +
                    ", FilterType: " + filterType.ToString() +
                    ", FilterValue: " + filterValue, ex);
            }

            // Only the main search's rows are returned; the counts go back through scopeCounts.
            return patientUsageList;
        }

        /// <summary>
        /// Get the list of patients for the clinician using the given search type and the filter type
        /// and filter value to further restrict the list paged by the given values
        /// </summary>
        /// <param name="searchType">The search type</param>
        /// <param name="filterType">The filter type</param>
        /// <param name="filterValue">The filter value</param>
        /// <param name="page">The page number</param>
        /// <param name="resultsPerPage">The number of results to return for the page</param>
        /// <param name="orderBy">The field to order  the results by</param>
        /// <param name="sortOrder">The order Ascending or Descending</param>
        /// <param name="recordCount">Out param, the count of records without paging</param>
        /// <returns>The list of patient usages</returns>
        public IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int recordCount)
        {
            // The page count from the full method is discarded; only recordCount reaches the
            // caller.
            int pageCount;
            bool retrieveCountsOnly = false;

            // Always runs in row mode, since retrieveCountsOnly is false.
            return GetPatientList(searchType, filterType, filterValue, page, resultsPerPage, orderBy,
                sortOrder, retrieveCountsOnly, out pageCount, out recordCount);
        }
        
        /// <summary>
        /// Get the list of patients for the clinician using the given search type and the filter type
        /// and filter value to further restrict the list paged by the given values
        /// </summary>
        /// <param name="searchType">The search type</param>
        /// <param name="filterType">The filter type</param>
        /// <param name="filterValue">The filter value</param>
        /// <param name="page">The page number</param>
        /// <param name="resultsPerPage">The number of results to return for the page</param>
        /// <param name="orderBy">The field to order  the results by</param>
        /// <param name="sortOrder">The order Ascending or Descending</param>
        /// <param name="pageCount">Out param, the count of pages</param>
        /// <returns>The list of patient usages</returns>
        public virtual IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, bool retrieveCountsOnly, out int pageCount, out int recordCount)
        {
            // Stays empty when retrieveCountsOnly is true, because that branch reads no rows.
            IList<PatientUsage> patientUsageList = new List<PatientUsage>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientSearchResults"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Search and filter types are sent as enum names, so renaming an enum member
                    // changes the text the procedure receives.
                    cmd.AddInParameter("@SearchType", SqlDbType.NVarChar, searchType.ToString());
                    cmd.AddInParameter("@FilterValue", SqlDbType.NVarChar, filterValue);
                    cmd.AddInParameter("@FilterType", SqlDbType.NVarChar, filterType.ToString());
                    cmd.AddInParameter("@Page", SqlDbType.Int, page);
                    cmd.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    cmd.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    cmd.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
                    // Sent as a bit so the procedure can skip returning rows and fill only the
                    // output counts.
                    cmd.AddInParameter("@RetrieveCountsOnly", SqlDbType.Bit, retrieveCountsOnly);
                    cmd.AddOutParameter("@PageCount", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@RecordCount", SqlDbType.Int, 4);
                    
                    // Row mode reads the result set; counts-only mode just executes the command.
                    if (!retrieveCountsOnly)
                    {
                        // The reader must be disposed before the output parameters are read below,
                        // because SQL Server fills output parameters only once the result set is
                        // closed.
                        using(var dataReader = DBEncore.GetDataReader(cmd))
                        {
                            // PopulatePatientUsageList appends the reader's rows into the list
                            // that this method returns.
                            PopulatePatientUsageList(dataReader, patientUsageList);
                        }
                    }
                    else
                    {
                        DBEncore.ExecuteNonQuery(cmd);
                    }

                    // Both out parameters are set inside the try; the catch always throws, so the
                    // method never returns without assigning them.
                    pageCount = Utility.GetSafeInt(cmd.GetParameterValue("PageCount"));
                    recordCount = Utility.GetSafeInt(cmd.GetParameterValue("RecordCount"));
                }
            }
            catch (System.Exception ex)
            {
                // The message carries the search type, filter type and filter value, so the
                // failing search can be identified from the log.
                throw new DataAccessException("Could not retrieve patient list " +
                    "SearchType: " + searchType.ToString() +
                    ", FilterType: " + filterType.ToString() +
                    ", FilterValue: " + filterValue, ex);
            }
            finally
            {
                // Disconnect runs on both paths, including when this is one of the five calls made
                // by the scope-count overload.
                DBEncore.Disconnect();
            }

            return patientUsageList;
        }

        /// <summary>
        /// Gets a list of physician search results according to the given parameters
        /// </summary>
        /// <param name="filterValue">Value to filter the list by</param>
        /// <param name="page">Page to get</param>
        /// <param name="resultsPerPage">Results per page</param>
        /// <param name="orderBy">How to order by</param>
        /// <param name="sortOrder">Ascending or Descending</param>
        /// <param name="pageCount">The count of pages</param>
        /// <returns>A list of physician search results</returns>
        public IList<PhysicianSearchResult> GetPatientPhysicianSearchResults(string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            // Starts empty, so a filter with no matches gives an empty list.
            IList<PhysicianSearchResult> physicianList = new List<PhysicianSearchResult>();
            // Set before the try because it is an out parameter; it is replaced by the procedure's
            // value after the table loads.
            pageCount = 0;
            PhysicianSearchResult physician;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientPhysicianSearchResults"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@FilterValue", SqlDbType.NVarChar, filterValue);
                    cmd.AddInParameter("@Page", SqlDbType.Int, page);
                    cmd.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    cmd.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    cmd.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
                    cmd.AddOutParameter("@PageCount", SqlDbType.Int, 4);

                    // The whole result is loaded into a DataTable, so the reader is closed and
                    // PageCount can be read once the loop ends.
                    using (var dataTable = DBEncore.GetDataTable(cmd))
                    {
                        foreach (DataRow row in dataTable.Rows)
                        {
                            physician = new PhysicianSearchResult();
                            physician.IsRegistered = Utility.GetSafeBoolean(row["Registered"]);
                            physician.ID = Utility.GetSafeInt(row["PhysicianID"]);
                            physician.FirstName = Utility.GetSafeString(row["FirstName"]);
                            physician.LastName = Utility.GetSafeString(row["LastName"]);
                            physician.UniquePhysicianId = Utility.GetSafeString(row["UPIN"]);
                            // The int is cast straight to PhysicianSpecialty, so a SpecialtyID
                            // with no matching member still yields an enum value rather than an
                            // error.
                            physician.Speciality = (PhysicianSpecialty)Utility.GetSafeInt(row["SpecialtyID"]);
                            // Registered physicians take the address and name columns of their
                            // office; other rows use their own address columns, and GroupPractice
                            // serves as the office name.
                            if (physician.IsRegistered)
                            {
                                physician.PhysicianAddressStreet = Utility.GetSafeString(row["OfficeAddress1"]);
                                physician.PhysicianAddressCity = Utility.GetSafeString(row["OfficeCity"]);
                                physician.PhysicianAddressState = Utility.GetSafeString(row["OfficeState"]);
                                physician.PhysicianAddressPostalCode = Utility.GetSafeString(row["OfficePostalCode"]);
                                physician.PhysicianOfficeName = Utility.GetSafeString(row["OfficeName"]);
                            }
                            else
                            {
                                physician.PhysicianAddressStreet = Utility.GetSafeString(row["Address1"]);
                                physician.PhysicianAddressCity = Utility.GetSafeString(row["City"]);
                                physician.PhysicianAddressState = Utility.GetSafeString(row["State"]);
                                physician.PhysicianAddressPostalCode = Utility.GetSafeString(row["PostalCode"]);
                                physician.PhysicianOfficeName = Utility.GetSafeString(row["GroupPractice"]);
                            }
                            physicianList.Add(physician);
                        }
                    }
                    // Read after the table is loaded and inside the command's using block, while
                    // the parameter values are still available.
                    pageCount = Utility.GetSafeInt(cmd.GetParameterValue("PageCount"));
                }
            }
            catch (System.Exception ex)
            {
                // Every failure, including a column that is missing from one branch, is reported
                // with this single message.
                throw new DataAccessException("Could not retrieve authorized physician list", ex);
            }

            return physicianList;
        }

        /// <summary>
        /// Get the patient's photo for the given patient ID
        /// </summary>
        /// <param name="patientID">The patient ID</param>
        /// <returns>The photo as an object</returns>
        public object GetPatientPhoto(int patientID)
        {
            // Returned as a raw object, so the caller must convert the scalar the procedure
            // returns.
            object photo = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientPhoto"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // ExecuteScalar takes the first column of the first row, so the procedure's
                    // photo must be that column.
                    photo = DBEncore.ExecuteScalar(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get patient photo", ex);
            }

            return photo;
        }

        /// <summary>
        /// Gets a list of patients that are assigned to an insurance provider
        /// </summary>
        /// <param name="insProvID">The company to get patients from</param>
        /// <returns></returns>
        public IList<GenericListItem> GetPatientsAssignedToInsuranceProvider(int insProvID)
        {
            // Starts empty, so a provider with no patients gives an empty list.
            IList<GenericListItem> patients = new List<GenericListItem>();
            GenericListItem patient;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientsAssignedToInsuranceProvider"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The parameter is named "@InsuranceProviderID1", and that name must match the
                    // procedure's parameter exactly.
                    cmd.AddInParameter("@InsuranceProviderID1", SqlDbType.Int, insProvID);

                    using(var dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            patient = new GenericListItem();
                            patient.DataID = Utility.GetSafeInt(dataReader["PatientID"]);
                            // The display text is "LastName, FirstName"; last name "A" and first
                            // name "B" give "A, B".
                            patient.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dataReader["LastName"]), Utility.GetSafeString(dataReader["FirstName"]));
                            patients.Add(patient);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The provider id in the message identifies which lookup failed.
                throw new DataAccessException("Could not retrieve patient info for insurance provider " + insProvID.ToString(), ex);
            }
            finally
            {
                // Disconnect runs after the reader is disposed, on success and on failure.
                DBEncore.Disconnect();
            }

            return patients;
        }

        /// <summary>
        /// Gets a list of patients that are assigned to a sleep lab
        /// </summary>
        /// <param name="sleepLabID">The sleep lab to get patient info from</param>
        /// <returns>A list of patient id and name pairs</returns>
        public IList<GenericListItem> GetPatientsAssignedToSleepLab(int sleepLabID)
        {
            // Same id-and-name list as the provider lookup, keyed by sleep lab.
            IList<GenericListItem> patients = new List<GenericListItem>();
            GenericListItem patient;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientsAssignedToSleepLab"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@SleepLabID", SqlDbType.Int, sleepLabID);

                    using(var dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            patient = new GenericListItem();
                            patient.DataID = Utility.GetSafeInt(dataReader["PatientID"]);
                            // The same "LastName, FirstName" display format is used in every
                            // assigned-patient list.
                            patient.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dataReader["LastName"]), Utility.GetSafeString(dataReader["FirstName"]));
                            patients.Add(patient);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures carry the sleep lab id.
                throw new DataAccessException("Could not retrieve patient info for sleep lab " + sleepLabID.ToString(), ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return patients;
        }

        /// <summary>
        /// Gets a list of patients that are assigned to an office
        /// </summary>
        /// <param name="officeID">The office to get patient info from</param>
        /// <returns>A list of patient id and name pairs</returns>
        public IList<GenericListItem> GetPatientsAssignedToOffice(int officeID)
        {
            // Same shape as the other assigned-patient lookups, keyed by office id.
            IList<GenericListItem> patients = new List<GenericListItem>();
            GenericListItem patient;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientsAssignedToOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeID);

                    using(var dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            patient = new GenericListItem();
                            patient.DataID = Utility.GetSafeInt(dataReader["PatientID"]);
                            patient.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dataReader["LastName"]), Utility.GetSafeString(dataReader["FirstName"]));
                            patients.Add(patient);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures carry the office id.
                throw new DataAccessException("Could not retrieve patient info for office " + officeID.ToString(), ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return patients;
        }

        /// <summary>
        /// Gets a list of patients that are assigned to a physician
        /// </summary>
        /// <param name="physicianID">The physician to get patient info from</param>
        /// <returns>A list of patient id and name pairs</returns>
        public IList<GenericListItem> GetPatientsAssignedToPhysician(int physicianID)
        {
            // Same shape again, keyed by physician id.
            IList<GenericListItem> patients = new List<GenericListItem>();
            GenericListItem patient;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientsAssignedToPhysician"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PhysicianID", SqlDbType.Int, physicianID);

                    using(var dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            patient = new GenericListItem();
                            patient.DataID = Utility.GetSafeInt(dataReader["PatientID"]);
                            patient.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dataReader["LastName"]), Utility.GetSafeString(dataReader["FirstName"]));
                            patients.Add(patient);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures carry the physician id.
                throw new DataAccessException("Could not retrieve patient info for physician " + physicianID.ToString(), ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return patients;
        }
        
        /// <summary>
        /// Gets a list of patients that are assigned to a company
        /// </summary>
        /// <returns>A list of patient id and name pairs</returns>
        public IList<GenericListItem> GetPatientsAssignedToCompany()
        {
            // Only Username is sent, so the company the list comes from is decided by the
            // procedure from that user.
            IList<GenericListItem> patients = new List<GenericListItem>();
            GenericListItem patient;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientsAssignedToCompany"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    using(var dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            patient = new GenericListItem();
                            patient.DataID = Utility.GetSafeInt(dataReader["PatientID"]);
                            patient.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dataReader["LastName"]), Utility.GetSafeString(dataReader["FirstName"]));
                            patients.Add(patient);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message names the user, since there is no id argument to report.
                throw new DataAccessException("Could not retrieve patient info for user " + Username, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return patients;
        }

        /// <summary>
        /// Gets the hour that represents the start of the patient's day
        /// </summary>
        /// <param name="patientID">The patient id</param>
        /// <returns>The start of day hour</returns>
        public int GetPatientStartOfDayHour(int patientID)
        {
            // 12 is replaced by the output value on every path that returns; failures throw
            // instead.
            int startOfday = 12;
            
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientStartOfDayHour"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // SmallInt output sized 2 bytes, read back below through GetSafeInt.
                    cmd.AddOutParameter("@StartOfDayHour", SqlDbType.SmallInt, 2);

                    DBEncore.ExecuteNonQuery(cmd);

                    startOfday = Utility.GetSafeInt(cmd.GetParameterValue("StartOfDayHour"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve patient start of day hour for patient " + patientID.ToString(), ex);
            }

            return startOfday;
        }

        /// <summary>
        /// Insert a new patient into the database
        /// </summary>
        /// <param name="patient">The patient to insert</param>
        /// <returns>The new patient's ID</returns>
        public int InsertPatient(Patient patient)
        {
            // The check runs before the try, so anything it throws reaches the caller without the
            // DataAccessException wrapper.
            ArgumentValidator.CheckForNullReference(patient, "patient");
            // -1 is never returned, because a failure throws and success replaces it with the new
            // id.
            int newPatientId = -1;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertPatient"))
                {
                    // The instance's Username and CompanyID are passed in; the two-argument
                    // overload below lets a caller supply both.
                    BuildAddPatientParameters(cmd, patient, Username, CompanyID);
                    DBEncore.ExecuteNonQuery(cmd);
                    // The new PatientID output is read twice: once for the return value and once
                    // for the patient object.
                    newPatientId = Utility.GetSafeInt(cmd.GetParameterValue("PatientID"));
                    patient.AssociatedPerson.Id = Utility.GetSafeInt(cmd.GetParameterValue("PatientID"));
                    // Writing the new id and GUID into AssociatedPerson also updates the patient's
                    // PatientID and GUID, which forward to that person.
                    patient.AssociatedPerson.GUID = Utility.GetSafeGuid(cmd.GetParameterValue("PersonGuid"));
                    // The company's patient id is generated by the procedure and comes back
                    // through the NewPatientUUID output.
                    patient.CompanyPatientId = Utility.GetSafeString(cmd.GetParameterValue("NewPatientUUID"));
                }

                // Called after the command is disposed but inside the try, so a failure here is
                // reported as "Could not insert patient" even though the row was already written.
                OnPatientCreated(patient);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert patient", ex);
            }

            return newPatientId;
        }

        /// <summary>
        /// Same insert as above, but with the user name and company id given explicitly. It returns
        /// nothing; callers read the new id from patient.PatientID.
        /// </summary>
        public void InsertPatient(Patient patient, string userName, int companyId)
        {
            // Same check as the other overload; it also runs before the try.
            ArgumentValidator.CheckForNullReference(patient, "Patient");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertPatient"))
                {
                    BuildAddPatientParameters(cmd, patient, userName, companyId);
                    DBEncore.ExecuteNonQuery(cmd);
                    // The outputs are written back in the same order as the other overload: id,
                    // then GUID, then the company's patient id.
                    patient.AssociatedPerson.Id = Utility.GetSafeInt(cmd.GetParameterValue("PatientID"));
                    patient.AssociatedPerson.GUID = Utility.GetSafeGuid(cmd.GetParameterValue("PersonGuid"));
                    patient.CompanyPatientId = Utility.GetSafeString(cmd.GetParameterValue("NewPatientUUID"));
                }

                // Runs after the patient object carries its new identity, so handlers see the
                // database id and GUID.
                OnPatientCreated(patient);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert patient", ex);
            }
        }

        /// <summary>
        /// Set the patient's photo using the given patient id
        /// </summary>
        /// <param name="patientID">The patient id</param>
        /// <param name="photo">The byte arary holding the photo</param>
        public void SetPatientPhoto(int patientID, byte[] photo, string userName, int companyId)
        {
            // Sends the photo bytes with the given user and company; no result is read back.
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("SetPatientPhoto"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // Sent as SqlDbType.Binary with the array as given.
                    cmd.AddInParameter("@Photo", SqlDbType.Binary, photo);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                // Failures carry the patient id.
                throw new DataAccessException("Could not set photo for patient " + patientID.ToString(), ex);
            }
        }

        /// <summary>
        /// Uses the instance's Username and CompanyID, just as the one-argument InsertPatient does.
        /// </summary>
        public void SetPatientPhoto(int patientID, byte[] photo)
        {
            SetPatientPhoto(patientID, photo, Username, CompanyID);
        }

    }
}
