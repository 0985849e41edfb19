/*
 * Fetches paged reminder lists by calling stored procedures whose names end in FromCache and
 * turning the returned table into reminder objects. Both methods follow the same path: build a
 * command, bind filter, paging and sort inputs plus a @PageCount output, fill a DataTable, convert
 * its rows, then read the page count from the output parameter. The patient query always runs on
 * DBEncore, while the user query picks DBCache or DBEncore from GoToCache. Any failure inside the
 * try is rethrown as a DataAccessException that keeps the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using Encore.Exception;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.Utilities;
using Encore.DataContainers.Security;
using Encore.SqlServer.Contract;
using Encore.DAL.Interface;
using System.Data.SqlClient;
using System.Data;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Implements IReminderDataAccess for retrieving reminders using the Cache DB
    ///  Please dont delete this file
    /// </summary>
    public class ReminderDataAccessFromCache : ReminderDataAccess
    {

               


        #region IReminderDataAccess members


        public override IList<Reminder> GetRemindersByPatient(int patientId, Status status, int page, int resultsPerPage,
                                                    string sortColumn, string sortDirection, out int pageCount)
        {
            IList<Reminder> results = null;
            // If the command throws, the exception leaves the method, so callers never see this 1;
            // on success it is replaced by the @PageCount value.
            pageCount = 1;

            try
            {
                using (ISqlCommandWrapper wrapperCommand = this.DBEncore.CreateCommand("GetRemindersByPatientFromCache"))
                {
                    wrapperCommand.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, this.Username);
                    wrapperCommand.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientId);
                    // The enum's member name is sent as text, not its numeric value, so renaming a
                    // Status member changes what the procedure receives.
                    wrapperCommand.AddInParameter("@Show", System.Data.SqlDbType.NVarChar, status.ToString());
                    wrapperCommand.AddInParameter("@Page", System.Data.SqlDbType.Int, page);
                    wrapperCommand.AddInParameter("@ResultsPerPage", System.Data.SqlDbType.Int, resultsPerPage);
                    wrapperCommand.AddInParameter("@OrderBy", System.Data.SqlDbType.NVarChar, sortColumn);
                    wrapperCommand.AddInParameter("@SortOrder", System.Data.SqlDbType.NVarChar, sortDirection);
                    wrapperCommand.AddOutParameter("@PageCount", System.Data.SqlDbType.Int);

                    System.Data.DataTable dt = this.DBEncore.GetDataTable(wrapperCommand);
                    results = this.GetReminders(dt);
                    // The output value is read only after GetDataTable has executed the command;
                    // GetSafeInt turns the raw parameter object into an int.
                    pageCount = Utility.GetSafeInt(wrapperCommand.GetParameterValue("@PageCount"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve reminders for patient " + patientId, ex);
            }

            return results;
        }


        /// <summary>
        /// Retrieves the reminders of a user, from the cache database when it is in use.
        /// </summary>
        public override IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status status,
            ReminderSearchFilters searchFilter, string searchCriteria, PatientSearchType sType, int page,
            int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            
            // The check runs outside the try block, so anything it throws reaches the caller
            // unwrapped rather than as a DataAccessException.
            ArgumentValidator.CheckForEmptyString(username, "username");

            IList<AccessLevelCarrier<Reminder>> results = null;
            ISqlDbConnection conn;

            // GoToCache decides which database serves the query; both connections are asked for
            // the same procedure name, so it has to exist in whichever one is chosen.
            if (GoToCache)
            {
                conn = this.DBCache;
            }
            else
            {
                conn = this.DBEncore;
            }

            try
            {


                using (ISqlCommandWrapper wrappedCommand = conn.CreateCommand("GetRemindersByUserFromCache"))
                {
                    wrappedCommand.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    wrappedCommand.AddInParameter("@Show", SqlDbType.NVarChar, status.ToString());
                    // searchFilter and sType travel as their enum member names, while
                    // searchCriteria is passed through as given.
                    wrappedCommand.AddInParameter("@FilterType", SqlDbType.NVarChar, searchFilter.ToString());
                    wrappedCommand.AddInParameter("@SearchCriteria", SqlDbType.NVarChar, searchCriteria);
                    wrappedCommand.AddInParameter("@SearchType", SqlDbType.NVarChar, sType.ToString());
                    wrappedCommand.AddInParameter("@Page", SqlDbType.Int, page);
                    wrappedCommand.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    wrappedCommand.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    wrappedCommand.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
                    // Size 4 is the byte width of an int output value.
                    wrappedCommand.AddOutParameter("@PageCount", SqlDbType.Int, 4);

                    
                    System.Data.DataTable dt = conn.GetDataTable(wrappedCommand);
                    // Rows are converted by GetRemindersWithAccessLevels, so each reminder comes
                    // back wrapped in an AccessLevelCarrier.
                    results = this.GetRemindersWithAccessLevels(dt);
                    pageCount = Utility.GetSafeInt(wrappedCommand.GetParameterValue("PageCount"));

                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve reminders for user " + username, ex);
            }


            return results;
        }
        #endregion

    }
}
