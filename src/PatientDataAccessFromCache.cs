/*
 * Overrides the patient search so it runs the GetPatientSearchResultsFromCache procedure, with the
 * command created from DBCache. The search uses the inherited Username plus the caller's filter,
 * paging and sort values. Depending on retrieveCountsOnly, it either fetches only the totals or
 * also maps each row through PopulatePatientUsageList. Page and record totals always come back
 * through output parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer {
    /// <summary>
    /// Pulls the Patient Data from the Cache instead of pulling them from the tables directly
    /// </summary>
    public class PatientDataAccessFromCache : PatientDataAccess {

            /// <summary>
            /// Gets the patient list.
            /// </summary>
            /// <param name="searchType">Type of the search.</param>
            /// <param name="filterType">Type of the filter.</param>
            /// <param name="filterValue">The filter value.</param>
            /// <param name="page">The page.</param>
            /// <param name="resultsPerPage">The results per page.</param>
            /// <param name="orderBy">The order by.</param>
            /// <param name="sortOrder">The sort order.</param>
    	    public override IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue, int page, int resultsPerPage, string orderBy,
    	                                            string sortOrder, bool retrieveCountsOnly, out int pageCount, out int recordCount) {
    			IList<PatientUsage> patientList = new List<PatientUsage>();

    			try {

    				using (var command = DBCache.CreateCommand("GetPatientSearchResultsFromCache")) {

    					command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
    					// Enum values are sent by name; for example, a FilterType member is passed
    					// as its identifier text, not as its number.
    					command.AddInParameter("@SearchType", SqlDbType.NVarChar, searchType.ToString());
    					command.AddInParameter("@FilterValue", SqlDbType.NVarChar, filterValue);
    					command.AddInParameter("@FilterType", SqlDbType.NVarChar, filterType.ToString());
    					command.AddInParameter("@Page", SqlDbType.Int, page);
    					command.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
    					command.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
    					command.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
    					command.AddInParameter("@RetrieveCountsOnly", SqlDbType.Bit, retrieveCountsOnly);


    					command.AddOutParameter("@PageCount", SqlDbType.Int, 4);
    					command.AddOutParameter("@RecordCount", SqlDbType.Int, 4);

    					// With retrieveCountsOnly set, no reader is opened, so the returned list
    					// stays empty and only the two output counts are filled in.
    					if (retrieveCountsOnly)
						    DBEncore.ExecuteNonQuery(command); else {
    						using (var dr = DBEncore.GetDataReader(command)) {
    						    PopulatePatientUsageList(dr, patientList);
    						}
    					}

    				
    				    // Both counts are read after the reader is disposed, because ADO.NET only
    				    // fills output parameters once the reader is closed.
    				    pageCount = Utility.GetSafeInt(command.GetParameterValue("PageCount"));
    					recordCount = Utility.GetSafeInt(command.GetParameterValue("RecordCount"));
    				}

    			}

    			catch (System.Exception ex) {
                    // The message carries the search type, filter type and filter value so a
                    // failed search can be traced to its inputs.
                    throw new DataAccessException("Could not retrieve patient list SearchType: " + searchType + ", FilterType: " + filterType + ", FilterValue: " + filterValue, ex);
    			}
    			finally {
    				DBEncore.Disconnect();
    			}

    			return patientList;
    		}






    }
}
