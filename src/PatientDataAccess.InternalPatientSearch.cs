/*
 * Runs a paged patient search for one user against the SQL Server patient views and returns the
 * rows for the requested page. The query starts from vPatientDetails, limited to the user's
 * company and to active or archived patients. It may then be narrowed to the user's or office's
 * patients through the access views, and further limited when certain visible columns come from
 * related tables. The grid's filter and sort strings, with field names remapped for the office
 * type, are applied through Dynamic LINQ. The query is then projected to the visible columns,
 * optionally counted, paged, and mapped into PatientSearchResults. Any failure is rethrown as a
 * DataAccessException.
 */
namespace Encore.DAL.SQLServer
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dynamic;
    using Encore.DAL.Interface;
    using Encore.DataContainers;
    using Encore.DataContainers.BusinessUnits;
    using Encore.DataContainers.People;
    using Encore.DataContainers.Security;
    using Encore.DataContainers.Settings;
    using Encore.DI;
    using Encore.Exception;
    using Encore.Logger;
    using Encore.SqlServer.Contract;
    using Zentevik.Obtedex.TherapyDataContainers;
    using Zentevik.Obtedex.TherapyDataContainers.Exception;
    using Encore.DAL.SQLServer.DBML;
    using Encore.CoreExceptions;

    #endregion

    public partial class PatientDataAccess : DALBase, IPatientDataAccess
    {
        #region Search Methods

        /// <summary>
        ///     Searches the patients the user has access to, applying the grid's
        /// filter and sort expressions and returning the requested page
        /// </summary>
        /// <param name="searchType">which set of patients to search</param>
        /// <param name="thisUser">the user performing the search</param>
        /// <param name="page">zero based page index</param>
        /// <param name="pageSize">number of rows per page</param>
        /// <param name="view">grid view holding the sort and filter expressions</param>
        /// <param name="culture">culture of the caller</param>
        /// <param name="calculatePageCount">whether the total number of results is counted</param>
        /// <param name="results">total number of results when counted</param>
        /// <param name="visibleColumns">columns to return</param>
        /// <returns>The patients found for the requested page</returns>
        public List<PatientSearchResults> SearchInternalPatients(PatientSearchType searchType, UserPersonProfile thisUser, int page, int pageSize, GridView view, int culture, bool calculatePageCount, out int results, IList<string> visibleColumns)
        {
            // The out value has to be set before anything else; it stays 0 whenever
            // calculatePageCount is false.
            results = 0;
            try
            {
                // These values feed every where clause below; active is true for every search type
                // except Archived, so an archived search returns only inactive patients.
                var args = new
                {
                    companyID = (short)thisUser.WhoAmI.PersonsOffice.ParentCompany.Id,
                    officeID = thisUser.WhoAmI.PersonsOffice.Id,
                    userID = thisUser.WhoAmI.Id,
                    active = searchType != PatientSearchType.Archived
                };

                //if page < 0 then we want to export
                if (view.SortExpressions.Count == 0 && page >= 0)
                {
                    //user cannot be allowed to be in a state where there are no sort expressions and 
                    //no pageing because this could result in an extreamly large query.
                    view.SortExpressions.Add("CompanyID ASC");
                }

                // Sort expressions are joined with commas, e.g. ["LastName ASC", "DOB DESC"]
                // becomes "LastName ASC,DOB DESC"; the default "CompanyID ASC" added above goes
                // into the caller's view object, so it is still there on later calls with the same
                // view.
                var sortExpression = string.Join(",", view.SortExpressions.ToArray());
                var filterExpression = view.FilterExpression;

                var searchFields = new SortedDictionary<string, Field>();
                // The field set depends on the office type and drives the name rewriting of both
                // the sort and the filter strings, so it has to be filled before either rewrite.
                this.FillFieldSet(searchFields, thisUser.WhoAmI.PersonsOffice.Type);

                // update field sets to user MRN or UserSecret
                // this needs to happen before remapping visible columns
                sortExpression = QueryUtilities.SetOrderByFields(sortExpression, searchFields);
                filterExpression = QueryUtilities.SetFilterFields(filterExpression, searchFields);
                // Reassigning the parameter changes only the local reference; from here on the
                // remapped names are used for the joins below, the projection and the result
                // mapping.
                visibleColumns = this.remapVisibleColumns(visibleColumns, thisUser.WhoAmI.PersonsOffice.Type);

                using (var dataContext = new EncoreDBDataContext(this.DBCache.ConnectionString))
                {
                    // Rows are only read and projected, never updated, so change tracking is
                    // turned off.
                    dataContext.ObjectTrackingEnabled = false;
                    // Sets read uncommitted isolation for this context's session, so the search
                    // can see rows that other transactions have not yet committed.
                    dataContext.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

                    // These queryables are deferred; no SQL runs until the Count or the
                    // enumeration inside SetPatientSearchResults.
                    var patientDetails = dataContext.vPatientDetails.AsQueryable();
                    var officePatients = dataContext.vInternalOfficePatients.AsQueryable();
                    var userPatients = dataContext.vInternalUserPatients.AsQueryable();

                    // This base query is the one used when neither the Mine nor the Office
                    // restriction below applies.
                    var PatientSearchResults =
                        from patientSearchCache in patientDetails
                        where patientSearchCache.CompanyID.Equals(args.companyID) &&
                                patientSearchCache.Active.Equals(args.active)
                        select patientSearchCache;

                    // restrict to this users patients
                    if (thisUser.PatientAccessFilter == PatientAccessFilter.Mine || searchType == PatientSearchType.Mine)
                    {
                        // The join matches on company and patient together, so only patients
                        // listed in vInternalUserPatients for this user remain; the Mine branch
                        // wins whenever either test is true, even if the access filter is Office.
                        PatientSearchResults =
                            from myPatients in patientDetails
                            join acl in userPatients
                            on new { coId = myPatients.CompanyID, patId = myPatients.PatientID } equals new { coId = acl.CompanyID, patId = acl.PatientID }
                            where myPatients.CompanyID.Equals(args.companyID) &&
                                    myPatients.Active.Equals(args.active) &&
                                    acl.CompanyID.Equals(args.companyID) &&
                                    acl.UserID.Equals(args.userID)
                            select myPatients;
                    }
                    // restrict to this offices patients
                    else if (thisUser.PatientAccessFilter == PatientAccessFilter.Office || searchType == PatientSearchType.AllPatients)
                    {
                        // Reached only when the Mine branch did not apply, e.g. access filter
                        // Office with search type AllPatients; keeps patients listed in
                        // vInternalOfficePatients for the user's office.
                        PatientSearchResults =
                            from officePatient in patientDetails
                            join acl in officePatients
                            on new { coId = officePatient.CompanyID, patId = officePatient.PatientID } equals new { coId = acl.CompanyID, patId = acl.PatientID }
                            where officePatient.CompanyID.Equals(args.companyID) &&
                                    officePatient.Active.Equals(args.active) &&
                                    acl.CompanyID.Equals(args.companyID) &&
                                    acl.OfficeID.Equals(args.officeID)
                            select officePatient;
                    }

                    // check all visible columns, we only need to join if one of the visible columns involves unit mode, gender, etc.
                    var visibleColumnsArray = visibleColumns.ToArray();
                    // Each extra condition in this chain is added only when its column is shown,
                    // so hidden columns never narrow the result.
                    if (ItemInList(visibleColumnsArray, "OfficeName"))
                    {
                        // This condition and the next are combined with AND: the related office
                        // must be registered and belong to the user's company.
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.OfficeTbl.Registered.Equals(true)
                                               select prt;

                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.OfficeTbl.CompanyID.Equals(args.companyID)
                                               select prt;
                    }

                    // filter CustomField
                    if (ItemInList(visibleColumnsArray, "PatientCustomField"))
                    {
                        // Custom fields are limited to the user's company, like the physician, lab
                        // and clinician views that follow.
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.PatientCustomField.CompanyID.Equals(args.companyID)
                                               select prt;
                    }

                    // filter OfficeCustomField
                    if (ItemInList(visibleColumnsArray, "OfficeCustomField"))
                    {
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.OfficeCustomField.CompanyID.Equals(args.companyID)
                                               select prt;
                    }

                    // filter SleepPhysician
                    if (ItemInList(visibleColumnsArray, "vPatientSleepPhysician"))
                    {
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.vPatientSleepPhysician.SleepPhysCompanyID.Equals(args.companyID)
                                               select prt;
                    }

                    // filter SleepLab
                    if (ItemInList(visibleColumnsArray, "vPatientSleepLab"))
                    {
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.vPatientSleepLab.SleepLabCompanyID.Equals(args.companyID)
                                               select prt;
                    }

                    // filter PcpPhysician
                    if (ItemInList(visibleColumnsArray, "vPatientPcpPhysician"))
                    {
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.vPatientPcpPhysician.PCPCompanyID.Equals(args.companyID)
                                               select prt;
                    }

                    // filter Clinician
                    if (ItemInList(visibleColumnsArray, "vPatientClinician"))
                    {
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.vPatientClinician.ClinCompanyID.Equals(args.companyID)
                                               select prt;
                    }

                    // add in unit mode names
                    if (ItemInList(visibleColumnsArray, "UnitMode"))
                    {
                        // Unit mode, gender and device translations are each limited to the
                        // CultureCode culture, so only translation rows in that culture are kept.
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.UnitModeTranslations.Culture.Equals(CultureCode)
                                               select prt;
                    }

                    // add in gender names
                    if (ItemInList(visibleColumnsArray, "Gender"))
                    {
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.vGenderTranslation.Culture.Equals(CultureCode)
                                               select prt;
                    }

                    // add in Device names
                    if (ItemInList(visibleColumnsArray, "Device"))
                    {
                        PatientSearchResults = from prt in PatientSearchResults
                                               where prt.DeviceTranslations.Culture.Equals(CultureCode)
                                               select prt;
                    }

                    //Add Where clause to query
                    if (!string.IsNullOrEmpty(filterExpression))
                    {
                        // The filter is parsed by Dynamic LINQ after the field names were
                        // rewritten, and it is applied on top of the access restrictions, so it
                        // can only narrow them.
                        PatientSearchResults = System.Linq.Dynamic.DynamicQueryable.Where(PatientSearchResults, filterExpression);
                    }

                    //Add Order By Clause
                    if (!string.IsNullOrEmpty(sortExpression))
                    {
                        // When the page is negative (export) and the view has no sort expressions,
                        // this string is empty and the rows are left unordered.
                        PatientSearchResults = System.Linq.Dynamic.DynamicQueryable.OrderBy(PatientSearchResults, sortExpression);
                    }

                    // Builds a projection string from the visible columns, e.g. ["FirstName",
                    // "LastName"] becomes "new(FirstName,LastName)".
                    var selectedResults = System.Linq.Dynamic.DynamicQueryable.Select(PatientSearchResults, "new(" + string.Join(",", visibleColumns.ToArray<string>()) + ")");

                    if (calculatePageCount)
                    {
                        // The count runs as its own query over the filtered and projected set
                        // before paging, so it is the total across all pages.
                        results = System.Linq.Dynamic.DynamicQueryable.Count(selectedResults);
                    }

                    // Skip comes before Take, e.g. page 2 with pageSize 25 skips 50 rows and
                    // returns rows 51 to 75.
                    var searchResults = System.Linq.Dynamic.DynamicQueryable.Take(System.Linq.Dynamic.DynamicQueryable.Skip(selectedResults, page * pageSize), pageSize);

                    List<PatientSearchResults> ls;
                    // Enumerating the query happens here; the mappings come from the same office
                    // type used to build the field set, so the remapped column names line up.
                    ls = QueryUtilities.SetPatientSearchResults(searchResults, this.GetFieldMappings(thisUser.WhoAmI.PersonsOffice.Type), visibleColumns);

                    return ls;
                }
            }
            catch (System.Exception ex)
            {
                // Every exception from the search is wrapped with the user's name, and the
                // original is kept as the inner exception.
                throw new DataAccessException("SearchInternalPatients failed for user " + thisUser.Username, ex);
            }
        }
        #endregion
    }
}
