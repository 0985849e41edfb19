/*
 * Reads and writes patient reminders and reminder groups through SQL Server stored procedures, on
 * behalf of the user and company held by the base class. Each read runs a procedure, loads a
 * reader or DataTable, and maps the rows through one of two mappers. One mapper returns plain
 * reminders. The other wraps each reminder with the access level found in its row. Writes build
 * parameters from a Reminder, sending unusable dates as DBNull and copying generated ids and GUIDs
 * back onto the caller's object, while bulk inserts and group saves ship in-memory DataTables as
 * table-valued parameters. Every method that runs a command rethrows failures as
 * DataAccessException.
 */
namespace Encore.DAL.SQLServer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Encore.DAL.Interface;
    using Encore.DataContainers;
    using Encore.DataContainers.Communications;
    using Encore.DataContainers.People;
    using Encore.DataContainers.Security;
    using Encore.Exception;
    using Encore.SqlServer.Contract;
    using Encore.Utilities;

    /// <summary>
    /// Inherits from DALBase the DBEncore command factory and the Username, CompanyID and UserID
    /// values that most procedures here receive as their identity parameters.
    /// </summary>
    public class ReminderDataAccess : DALBase, IReminderDataAccess
    {
        #region ----- Constructors -----
        public ReminderDataAccess()
            : base()
        {
        }
        #endregion ----- Constructors -----

        #region ----- Methods -----
        /// <summary>
        /// Maps each row of a reminder result set to a new Reminder, keeping the table's row order.
        /// An empty table gives an empty list, and a null table is rejected by the validator before
        /// the loop. Each named column must be present, or the row indexer throws.
        /// </summary>
        protected IList<Reminder> GetReminders(DataTable dt)
        {
            ArgumentValidator.CheckForNullReference(dt, "dt");

            IList<Reminder> retVal = new List<Reminder>();
            Reminder reminder;
            // A fresh Reminder per row means no state carries over between rows, so the single
            // HomePhone entry added below is the only contact method on each mapped patient.
            foreach (DataRow row in dt.Rows)
            {
                reminder = new Reminder();
                reminder.ReminderId = Utility.GetSafeInt(row["ReminderID"]);
                reminder.ReminderText = Utility.GetSafeString(row["ReminderText"]);
                reminder.DueDate = Utility.GetSafeDateTime(row["DueDate"]);
                reminder.Completed = Utility.GetSafeBoolean(row["Completed"]);
                reminder.CompletedDate = Utility.GetSafeDateTime(row["CompletedDate"]);
                reminder.LastUpdateTime = Utility.GetSafeDateTime(row["LastUpdateTime"]);
                reminder.CreationDate = Utility.GetSafeDateTime(row["CreationDate"]);
                reminder.Deleted = Utility.GetSafeBoolean(row["Deleted"]);
                reminder.PatientUUID = Utility.GetSafeString(row["PatientUUID"]);
                // Writes straight into the nested Patient, SleepDoc, PrimaryClinician and SleepLab
                // objects, so a newly constructed Reminder must already expose them or this line
                // throws NullReferenceException.
                reminder.Patient.AssociatedPerson.Id = Utility.GetSafeInt(row["PatientID"]);
                reminder.Patient.AssociatedPerson.GUID = Utility.GetSafeGuid(row["PersonGuid"]);
                reminder.Patient.AssociatedPerson.FirstName = Utility.GetSafeString(row["FirstName"]);
                reminder.Patient.AssociatedPerson.MiddleName = Utility.GetSafeString(row["MiddleName"]);
                reminder.Patient.AssociatedPerson.LastName = Utility.GetSafeString(row["LastName"]);
                reminder.Patient.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.HomePhone, Utility.GetSafeString(row["HomePhone"])));
                reminder.Patient.SleepDoc.AssociatedPerson.FirstName = Utility.GetSafeString(row["SdrFirstName"]);
                reminder.Patient.SleepDoc.AssociatedPerson.LastName = Utility.GetSafeString(row["SdrLastName"]);
                reminder.Patient.SleepDoc.AssociatedPerson.Title = Utility.GetSafeString(row["SdrTitle"]);
                reminder.Patient.PrimaryClinician.AssociatedPerson.FirstName = Utility.GetSafeString(row["ClinFirstName"]);
                reminder.Patient.PrimaryClinician.AssociatedPerson.LastName = Utility.GetSafeString(row["ClinLastName"]);
                reminder.Patient.PrimaryClinician.AssociatedPerson.Title = Utility.GetSafeString(row["ClinTitle"]);
                reminder.Patient.SleepLab.Name = Utility.GetSafeString(row["SleepLabName"]);
                retVal.Add(reminder);
            }

            return retVal;
        }

        /// <summary>
        /// Loads one reminder by id, as visible to the current Username. Only the first row is
        /// mapped, and only the reminder and basic patient-name fields are filled, unlike the list
        /// mappers. If the procedure returns no row, the blank Reminder created up front comes back
        /// instead of null, so callers must check ReminderId rather than test for null.
        /// </summary>
        public Reminder GetReminderById(int reminderId)
        {
            ArgumentValidator.CheckForNullReference(reminderId, "reminderId");
            // Created before the try so that a query with no rows still returns an object, with
            // default field values.
            Reminder reminder = new Reminder();
            try
            {
                using (ISqlCommandWrapper dbc = DBEncore.CreateCommand("GetReminder"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    dbc.AddInParameter("@ReminderID", SqlDbType.Int, reminderId);

                    using (IDataReader dataReader = DBEncore.GetDataReader(dbc))
                    {
                        // The break at the end of the body makes this loop read at most one row,
                        // so any extra rows from the procedure are ignored.
                        while (dataReader.Read())
                        {
                            reminder.ReminderId = Utility.GetSafeInt(dataReader["ReminderID"]);
                            reminder.ReminderText = Utility.GetSafeString(dataReader["ReminderText"]);
                            reminder.DueDate = Utility.GetSafeDateTime(dataReader["DueDate"]);
                            reminder.Completed = Utility.GetSafeBoolean(dataReader["Completed"]);
                            reminder.CompletedDate = Utility.GetSafeDateTime(dataReader["CompletedDate"]);
                            reminder.LastUpdateTime = Utility.GetSafeDateTime(dataReader["LastUpdateTime"]);
                            reminder.CreationDate = Utility.GetSafeDateTime(dataReader["CreationDate"]);
                            reminder.Deleted = Utility.GetSafeBoolean(dataReader["Deleted"]);
                            reminder.Patient.AssociatedPerson.Id = Utility.GetSafeInt(dataReader["PatientID"]);
                            reminder.Patient.AssociatedPerson.GUID = Utility.GetSafeGuid(dataReader["PersonGUID"]);
                            reminder.Patient.AssociatedPerson.FirstName = Utility.GetSafeString(dataReader["FirstName"]);
                            reminder.Patient.AssociatedPerson.MiddleName = Utility.GetSafeString(dataReader["MiddleName"]);
                            reminder.Patient.AssociatedPerson.LastName = Utility.GetSafeString(dataReader["LastName"]);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, with the requested id in
                // the message.
                throw new Encore.Exception.DataAccessException(string.Concat("Could not retrieve reminder for ID: ", reminderId), ex);
            }
            finally
            {
                // Runs on both success and failure, after the reader and command have been
                // disposed by their using blocks.
                DBEncore.Disconnect();
            }
            return reminder;
        }

        /// <summary>
        /// Same row mapping as GetReminders, plus an AccessLevelID column that becomes the access
        /// level in an AccessLevelCarrier around each reminder. An empty table yields an empty
        /// list.
        /// </summary>
        protected IList<AccessLevelCarrier<Reminder>> GetRemindersWithAccessLevels(DataTable dt)
        {
            ArgumentValidator.CheckForNullReference(dt, "dt");

            IList<AccessLevelCarrier<Reminder>> remWithAccessLevel = new List<AccessLevelCarrier<Reminder>>();

            foreach (DataRow row in dt.Rows)
            {
                Reminder reminder;
                reminder = new Reminder();
                reminder.ReminderId = Utility.GetSafeInt(row["ReminderID"]);
                reminder.ReminderText = Utility.GetSafeString(row["ReminderText"]);
                reminder.DueDate = Utility.GetSafeDateTime(row["DueDate"]);
                reminder.Completed = Utility.GetSafeBoolean(row["Completed"]);
                reminder.CompletedDate = Utility.GetSafeDateTime(row["CompletedDate"]);
                reminder.LastUpdateTime = Utility.GetSafeDateTime(row["LastUpdateTime"]);
                reminder.CreationDate = Utility.GetSafeDateTime(row["CreationDate"]);
                reminder.Deleted = Utility.GetSafeBoolean(row["Deleted"]);
                reminder.PatientUUID = Utility.GetSafeString(row["PatientUUID"]);
                reminder.Patient.AssociatedPerson.Id = Utility.GetSafeInt(row["PatientID"]);
                reminder.Patient.AssociatedPerson.GUID = Utility.GetSafeGuid(row["PersonGuid"]);
                reminder.Patient.AssociatedPerson.FirstName = Utility.GetSafeString(row["FirstName"]);
                reminder.Patient.AssociatedPerson.MiddleName = Utility.GetSafeString(row["MiddleName"]);
                reminder.Patient.AssociatedPerson.LastName = Utility.GetSafeString(row["LastName"]);
                reminder.Patient.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.HomePhone, Utility.GetSafeString(row["HomePhone"])));
                reminder.Patient.SleepDoc.AssociatedPerson.FirstName = Utility.GetSafeString(row["SdrFirstName"]);
                reminder.Patient.SleepDoc.AssociatedPerson.LastName = Utility.GetSafeString(row["SdrLastName"]);
                reminder.Patient.SleepDoc.AssociatedPerson.Title = Utility.GetSafeString(row["SdrTitle"]);
                reminder.Patient.PrimaryClinician.AssociatedPerson.FirstName = Utility.GetSafeString(row["ClinFirstName"]);
                reminder.Patient.PrimaryClinician.AssociatedPerson.LastName = Utility.GetSafeString(row["ClinLastName"]);
                reminder.Patient.PrimaryClinician.AssociatedPerson.Title = Utility.GetSafeString(row["ClinTitle"]);
                reminder.Patient.SleepLab.Name = Utility.GetSafeString(row["SleepLabName"]);

                // The int-to-enum cast does no range check. An AccessLevelID of 3 becomes
                // (AccessLevelTypes)3 whether or not the enum defines that value.
                AccessLevelTypes accessLevel = (AccessLevelTypes)Utility.GetSafeInt(row["AccessLevelID"]);
                AccessLevelCarrier<Reminder> remAccessCarrier = new AccessLevelCarrier<Reminder>(reminder, accessLevel);

                remWithAccessLevel.Add(remAccessCarrier);
            }

            return remWithAccessLevel;
        }

        /// <summary>
        /// Unpaged lookup of a user's reminders, with their access levels. It takes the username as
        /// an argument rather than using the inherited Username, and rejects an empty one before
        /// any database work.
        /// </summary>
        public IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status statusFilter, DateTime? dueDate, PatientSearchType patientGroupFilter)
        {
            ArgumentValidator.CheckForEmptyString(username, "username");
            // Stays null only when the try block fails, and that path rethrows, so a successful
            // call always returns the mapped list.
            IList<AccessLevelCarrier<Reminder>> remWithAccessLevel = null;
            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("GetRemindersByUserDueDate"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    // Enum filters are sent as their member names via ToString, not as numeric
                    // values, so renaming an enum member changes what the procedure receives.
                    dbc.AddInParameter("@filter", SqlDbType.NVarChar, statusFilter.ToString());
                    dbc.AddInParameter("@SearchType", SqlDbType.NVarChar, patientGroupFilter.ToString());
                    // When dueDate is null the @DueDate parameter is left off the command
                    // entirely, rather than sent as DBNull.
                    if (dueDate.HasValue)
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, dueDate.Value);
                    }

                    // The DataTable is disposed once mapping finishes, since the returned carriers
                    // hold copied values, not rows.
                    using (DataTable dt = this.DBEncore.GetDataTable(dbc))
                    {
                        remWithAccessLevel = GetRemindersWithAccessLevels(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve reminders for user " + username, ex);
            }
            return remWithAccessLevel;
        }

        /// <summary>
        /// Paged and sorted lookup of a user's reminders with access levels. The search text, sort
        /// column and sort order strings are passed to the procedure unchanged, and the enum
        /// arguments go as their names. pageCount is assigned only after the result set has been
        /// loaded.
        /// </summary>
        public virtual IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(
                                                                    string username,
                                                                    Status status,
                                                                    ReminderSearchFilters searchFilter,
                                                                    string searchCriteria,
                                                                    PatientSearchType sType,
                                                                    int page,
                                                                    int resultsPerPage,
                                                                    string orderBy,
                                                                    string sortOrder,
                                                                    out int pageCount)
        {
            ArgumentValidator.CheckForEmptyString(username, "username");
            IList<AccessLevelCarrier<Reminder>> remWithAccessLevel = null;
            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("GetRemindersByUser"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    dbc.AddInParameter("@Show", SqlDbType.NVarChar, status.ToString());
                    dbc.AddInParameter("@FilterType", SqlDbType.NVarChar, searchFilter.ToString());
                    dbc.AddInParameter("@SearchCriteria", SqlDbType.NVarChar, searchCriteria);
                    dbc.AddInParameter("@SearchType", SqlDbType.NVarChar, sType.ToString());
                    dbc.AddInParameter("@Page", SqlDbType.Int, page);
                    dbc.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    dbc.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    dbc.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
                    // Declared as a 4-byte int output. Its value is read after GetDataTable,
                    // because output parameters are filled only once the result set has been
                    // consumed.
                    dbc.AddOutParameter("@PageCount", SqlDbType.Int, 4);

                    var dt = this.DBEncore.GetDataTable(dbc);

                    remWithAccessLevel = GetRemindersWithAccessLevels(dt);

                    // Converted with GetSafeInt before it reaches the out argument. On failure the
                    // method throws, so callers never see a partial pageCount.
                    pageCount = Utility.GetSafeInt(dbc.GetParameterValue("PageCount"));
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve reminders for user " + username, ex);
            }
            return remWithAccessLevel;
        }

        /// <summary>
        /// Unpaged lookup of one patient's reminders for the current Username, mapped without
        /// access levels. The status filter goes as its enum name, and the optional due date is
        /// sent only when present.
        /// </summary>
        public IList<Reminder> GetRemindersByPatient(int patientID, Status statusFilter, DateTime? dueDate)
        {
            IList<Reminder> reminders = null;
            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("GetRemindersByPatientDueDate"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbc.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    dbc.AddInParameter("@filter", SqlDbType.NVarChar, statusFilter.ToString());
                    if (dueDate.HasValue)
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, dueDate.Value);
                    }

                    using (var dt = this.DBEncore.GetDataTable(dbc))
                    {
                        reminders = GetReminders(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve reminders for patient " + patientID, ex);
            }
            return reminders;
        }

        /// <summary>
        /// Get a patient's reminders
        /// </summary>
        /// <param name="patientId">patient ID</param>
        /// <param name="page">1st page if not specified</param>
        /// <param name="resultsPerPage">all results if not specified</param>
        /// <param name="sortColumn">PtName for patien name, DueDate for due date</param>
        /// <param name="sortDirection">ASC for ascending, DESC for descending</param>
        /// <param name="pageCount">total pages</param>
        public virtual IList<Reminder> GetRemindersByPatient(int patientId, Status status,
                                                        int page, int resultsPerPage, string sortColumn, string sortDirection, out int pageCount)
        {
            // Paged variant for one patient. page, resultsPerPage and the two sort strings pass
            // through unchanged, and rows are mapped by GetReminders.
            IList<Reminder> reminders = null;
            // Preset to 1 before the try. On success it is replaced by the procedure's @PageCount
            // output, and on failure the method throws.
            pageCount = 1;
            
            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("GetRemindersByPatient"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    dbc.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    dbc.AddInParameter("@Show", SqlDbType.NVarChar, status.ToString());
                    dbc.AddInParameter("@Page", SqlDbType.Int, page);
                    dbc.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    dbc.AddInParameter("@OrderBy", SqlDbType.NVarChar, sortColumn);
                    dbc.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortDirection);
                    dbc.AddOutParameter("@PageCount", SqlDbType.Int);

                    DataTable dt = DBEncore.GetDataTable(dbc);

                    reminders = GetReminders(dt);

                    // Read only after the DataTable is filled, for the same reason as in the paged
                    // user lookup.
                    pageCount = Utility.GetSafeInt(dbc.GetParameterValue("@PageCount"));
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException(string.Concat("Could not retrieve reminders for patient ", patientId), ex);
            }
            return reminders;
        }

        /// <summary>
        /// Inserts a reminder with only the current user and company, the patient id, the text and
        /// the due date. Afterwards it writes the generated ReminderId and ReminderGUID back onto
        /// the passed object, so the caller's instance changes in place.
        /// </summary>
        public void AddReminder(Reminder reminder)
        {
            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("InsertReminder"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbc.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                    dbc.AddInParameter("@PatientId", SqlDbType.Int, reminder.Patient.PatientID);
                    dbc.AddInParameter("@ReminderText", SqlDbType.NVarChar, reminder.ReminderText);
                    dbc.AddOutParameter("@ReminderId", SqlDbType.Int, 4);
                    // Size 16 matches the byte length of a GUID.
                    dbc.AddOutParameter("@ReminderGUIDout", SqlDbType.UniqueIdentifier, 16);
                    // A due date that Utility.IsSqlDateTime rejects is sent as NULL instead of
                    // reaching the DateTime parameter.
                    if (Utility.IsSqlDateTime(reminder.DueDate))
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, reminder.DueDate);
                    }
                    else
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    // Output values are read only after ExecuteNonQuery has run the procedure.
                    DBEncore.ExecuteNonQuery(dbc);
                    reminder.ReminderId = Utility.GetSafeInt(dbc.GetParameterValue("ReminderID"));
                    reminder.ReminderGUID = Utility.GetSafeGuid(dbc.GetParameterValue("ReminderGUIDout"));
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not add reminder for user " + reminder.Patient.PatientID, ex);
            }
        }

        /// <summary>
        /// Runs the RemoveReminder procedure for one reminder id under the current Username.
        /// </summary>
        public void CompleteMarkReminder(int reminderID)
        {
            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("RemoveReminder"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbc.AddInParameter("@ReminderID", SqlDbType.Int, reminderID);
                    DBEncore.ExecuteNonQuery(dbc);
                }
                // Stamped only after the procedure succeeds, because an exception from
                // ExecuteNonQuery skips this line.
                this.LastMyDayAction = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not mark reminder as completed " + reminderID, ex);
            }
        }

        /// <summary>
        /// Runs the DeleteReminder procedure for one reminder id under the current Username.
        /// </summary>
        public void DeleteMarkReminder(int reminderID)
        {
			try 
			{
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("DeleteReminder"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbc.AddInParameter("@ReminderID", SqlDbType.Int, reminderID);
                    DBEncore.ExecuteNonQuery(dbc);
                }
			    // As in CompleteMarkReminder, the timestamp is in UTC and is set only when the
			    // delete call did not throw.
			    this.LastMyDayAction = DateTime.UtcNow;
			}
			catch (Exception ex) 
			{
				throw new Encore.Exception.DataAccessException("Could not mark reminder as deleted " + reminderID, ex);
			}
        }
        
        /// <summary>
        /// Builds a new list on each call, so a caller that changes the result does not affect
        /// later callers.
        /// </summary>
        public IList<string> GetReminderSortByList()
        {
            var sortByList = new List<string>();
            sortByList.Add("Patient");
            sortByList.Add("Due Date");
            return sortByList;
        }

        /// <summary>
        /// Matches the second entry of GetReminderSortByList.
        /// </summary>
        public string GetDefaultReminderSortBy()
        {
            return "Due Date";
        }

        /// <summary>
        /// Also a fresh list on each call, with three fixed entries.
        /// </summary>
        public IList<string> GetReminderFilterByList()
        {
            var filterByList = new List<string>();
            filterByList.Add("Pending");
            filterByList.Add("Completed");
            filterByList.Add("All");
            return filterByList;
        }

        public string GetDefaultReminderFilterBy()
        {
            return "Open";
        }

        /// <summary>
        /// Updates text, creation date and due date of an existing reminder identified by
        /// ReminderId. The null check runs before any database work, so a null reminder fails as
        /// the validator reports rather than as a wrapped DataAccessException.
        /// </summary>
        public void UpdateReminder(Reminder reminder)
        {
            ArgumentValidator.CheckForNullReference(reminder, "Reminder");

            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("UpdateReminder"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbc.AddInParameter("@ReminderID", SqlDbType.Int, reminder.ReminderId);
                    // A date is sent only if it passes IsSqlDateTime and is not DateTime.MinValue.
                    // An unset DateTime is year 1, below the SQL Server datetime minimum of 1753,
                    // so it goes as NULL instead of causing an overflow error.
                    if (Utility.IsSqlDateTime(reminder.CreationDate) && (reminder.CreationDate != DateTime.MinValue))
                    {
                        dbc.AddInParameter("@CreationDate", SqlDbType.DateTime, reminder.CreationDate);
                    }
                    else
                    {
                        dbc.AddInParameter("@CreationDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    if (Utility.IsSqlDateTime(reminder.DueDate) && (reminder.DueDate != DateTime.MinValue))
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, reminder.DueDate);
                    }
                    else
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    dbc.AddInParameter("@ReminderText", SqlDbType.NVarChar, reminder.ReminderText);
                    DBEncore.ExecuteNonQuery(dbc);
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not update reminder", ex);
            }
        }

        /// <summary>
        /// Full insert that sends every stored reminder field under an explicit user name and
        /// company id, rather than the inherited ones. Each optional date, an empty GUID and a
        /// missing creator become NULL or a fallback. The generated id and GUID are copied back
        /// onto the passed reminder.
        /// </summary>
        public void InsertReminder(Reminder reminder, string userName, int companyId)
        {
            ArgumentValidator.CheckForNullReference(reminder, "Reminder");

            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("InsertReminder"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    // Declared SmallInt, so the int companyId must fit a 16-bit SQL value.
                    dbc.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    dbc.AddInParameter("@PatientID", SqlDbType.Int, reminder.Patient.PatientID);

                    if (Utility.IsSqlDateTime(reminder.CreationDate) && (reminder.CreationDate != DateTime.MinValue))
                    {
                        dbc.AddInParameter("@CreationDate", SqlDbType.DateTime, reminder.CreationDate);
                    }
                    else
                    {
                        dbc.AddInParameter("@CreationDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    if (Utility.IsSqlDateTime(reminder.DueDate) && (reminder.DueDate != DateTime.MinValue))
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, reminder.DueDate);
                    }
                    else
                    {
                        dbc.AddInParameter("@DueDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    // Completed and Deleted are booleans placed in TinyInt parameters, so the
                    // provider's bool-to-number conversion decides the stored value.
                    dbc.AddInParameter("@Completed", SqlDbType.TinyInt, reminder.Completed);
                    dbc.AddInParameter("@ReminderText", SqlDbType.NVarChar, reminder.ReminderText);
                    if (Utility.IsSqlDateTime(reminder.CompletedDate) && (reminder.CompletedDate != DateTime.MinValue))
                    {
                        dbc.AddInParameter("@CompletedDate", SqlDbType.DateTime, reminder.CompletedDate);
                    }
                    else
                    {
                        dbc.AddInParameter("@CompletedDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    // A reminder with no GUID assigned is sent as NULL rather than as an all-zero
                    // identifier.
                    if (reminder.ReminderGUID == Guid.Empty)
                    {
                        dbc.AddInParameter("@ReminderGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                    }
                    else
                    {
                        dbc.AddInParameter("@ReminderGUID", SqlDbType.UniqueIdentifier, reminder.ReminderGUID);
                    }
                    if (Utility.IsSqlDateTime(reminder.LastUpdateTime) && (reminder.LastUpdateTime != DateTime.MinValue))
                    {
                        dbc.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, reminder.LastUpdateTime);
                    }
                    else
                    {
                        dbc.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }
                    // Falls back to the current UserID when no creator is set. A reminder with
                    // CreatedById 0 is recorded as created by this.UserID.
                    if (reminder.CreatedById > 0)
                    {
                        dbc.AddInParameter("@CreateById", SqlDbType.Int, reminder.CreatedById);
                    }
                    else
                    {
                        dbc.AddInParameter("@CreateById", SqlDbType.Int, this.UserID);
                    }
                    dbc.AddInParameter("@Deleted", SqlDbType.TinyInt, reminder.Deleted);

                    dbc.AddOutParameter("@ReminderID", SqlDbType.Int, 4);
                    dbc.AddOutParameter("@ReminderGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(dbc);

                    // Copies the procedure's generated id and GUID onto the caller's object. A
                    // caller inserting the same instance twice therefore sees the second insert's
                    // values.
                    reminder.ReminderId = Utility.GetSafeInt(dbc.GetParameterValue("ReminderID"));
                    reminder.ReminderGUID = Utility.GetSafeGuid(dbc.GetParameterValue("ReminderGUIDout"));
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not insert reminder", ex);
            }
        }

        /// <summary>
        /// Convenience overload that supplies the inherited Username and CompanyID.
        /// </summary>
        public void InsertReminder(Reminder reminder)
        {
            ArgumentValidator.CheckForNullReference(reminder, "Reminder");

            this.InsertReminder(reminder, Username , CompanyID);
        }

        /// <summary>
        /// Bulk insert for the current user and company. The null check here guards the private
        /// overload, which does not check the list itself.
        /// </summary>
        public void InsertReminders(IList<Reminder> reminders)
        {
            ArgumentValidator.CheckForNullReference(reminders, "Reminders");

            this.InsertReminders(reminders, this.Username, this.CompanyID);
        }

        /// <summary>
        /// Converts the whole list to one DataTable and sends it in a single procedure call. An
        /// empty list still makes the call, with a zero-row table.
        /// </summary>
        private void InsertReminders(IList<Reminder> reminders, string username, int companyID)
        {
            try
            {
                // Built inside the try so that a conversion failure, such as a reminder with a
                // null Patient, is also wrapped as DataAccessException.
                DataTable remindersDT = this.GetReminderDataTable(reminders);

                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("dbo.InsertReminders"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    dbc.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    // The DataTable is passed as a table-valued parameter of type dbo.udtReminder.
                    // Its columns are matched by position, so GetReminderDataTable's column order
                    // and types must line up with that type.
                    dbc.AddInParameter("@remindersInfo", "dbo.udtReminder", remindersDT);

                    this.DBEncore.ExecuteNonQuery(dbc);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not bulk insert reminders", ex);
            }
            finally
            {
                // Disconnects whether the insert succeeded or failed.
                this.DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets Reminder Group given ReminderGroupID. Returns Null if no group founf for the same.
        /// </summary>
        /// <param name="reminderGroupID">Reminder Group ID</param>
        /// <returns>ReminderGroup</returns>
        public ReminderGroup GetReminderGroup(int reminderGroupID)
        {
            // Returns the first group from the shared loader, filtered by the current CompanyID,
            // or null when nothing matches. A reminderGroupID of 0 or less disables the group
            // filter in the loader, so this returns the company's first listed group instead of
            // null.
            ReminderGroup retGroup = null;

            IList<ReminderGroup> retGroups = this.GetReminderGroupByCompanyIDAndGroupID(this.CompanyID, reminderGroupID);
            if (retGroups != null && retGroups.Count > 0)
            {
                retGroup = retGroups[0];
            }

            return retGroup;
        }

        /// <summary>
        /// Retrieves all reminder groups and corresponding templates for a company
        /// </summary>
        /// <returns>Returns a list of reminder groups with templates</returns>
        public IList<ReminderGroup> GetAllReminderGroupsAndTemplates()
        {
            // Relies on the loader's default group id of -1, which leaves off the group filter and
            // returns every group of the current company.
            return GetReminderGroupByCompanyIDAndGroupID(this.CompanyID);
        }

        /// <summary>
        /// Checks if there is atleast one reminder group marked as default present for the company 
        /// </summary>
        /// <returns>Returns true if a reminder group exists that is marked as default for the company</returns>
        public bool IsReminderGroupDefaultPresentForCompany()
        {
            // Asks the database whether the current company has a default reminder group. The
            // answer comes through a bit output parameter, not a result set.
            bool retVal = false;

            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("dbo.IsReminderGroupDefaultPresentForCompany"))
                {
                    dbc.AddInParameter("@CompanyID", SqlDbType.SmallInt, this.CompanyID);
                    dbc.AddOutParameter("@DefaultReminderGroupExists", SqlDbType.Bit);

                    this.DBEncore.ExecuteNonQuery(dbc);

                    // The output is read after ExecuteNonQuery, and GetSafeBoolean turns the bit
                    // into the bool result.
                    retVal = Utility.GetSafeBoolean(dbc.GetParameterValue("@DefaultReminderGroupExists"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("ReminderDataAccess: Error in IsReminderGroupDefaultPresentForCompany. CompanyID : " + this.CompanyID, ex);
            }
            finally
            {
                // Closes the connection whether the query succeeded or threw.
                this.DBEncore.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Updates a reminder group
        /// </summary>
        /// <param name="reminderGroup">Reminder group to be saved</param>
        public void SaveReminderGroup(ReminderGroup reminderGroup)
        {
            // Reminder group can have all of: * group details
            //                                 * new templates
            //                                 * deleted templates
            //                                 * updated templates  
            // All of this is taken care of in a stored procedure
            
            try
            {
                // Sends the group header and all its templates in one procedure call, with the
                // templates as a table-valued parameter.
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("dbo.UpdateReminderGroup"))
                {
                    // Every template row gets a new GUID each time this runs, so that column is
                    // not stable from one save to the next.
                    DataTable remindersTemplateDT = GetReminderTemplateDataTable(reminderGroup.ReminderTemplates);

                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbc.AddInParameter("@CompanyID", SqlDbType.SmallInt, this.CompanyID);
                    dbc.AddInParameter("@ReminderGroupName", SqlDbType.NVarChar, reminderGroup.Title);
                    // AutoCreate travels as a Bit in @ApplyToNewPatients.
                    dbc.AddInParameter("@ApplyToNewPatients", SqlDbType.Bit, reminderGroup.AutoCreate);

                    dbc.AddInParameter("@reminderTemplateInfo", "dbo.udtReminderTemplate", remindersTemplateDT);

                    // A group with ID 0 or less goes without @ReminderGroupID, so the procedure
                    // receives no group id for it.
                    if (reminderGroup.ID > 0)
                    {
                        // Existing group being updated
                        dbc.AddInParameter("@ReminderGroupID", SqlDbType.Int, reminderGroup.ID);
                    }

                    this.DBEncore.ExecuteNonQuery(dbc);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("ReminderDataAccess: Error in SaveReminderGroup. Company : " + this.CompanyID, ex);
            }
            finally
            {
                this.DBEncore.Close();
            }
        }

        /// <summary>
        /// Deletes a reminder group given reminder group ID
        /// </summary>
        /// <param name="reminderGroupID">Reminder group ID to be deleted</param>
        public void DeleteReminderGroup(int reminderGroupID)
        {
            // Deletes one group by id under the current Username. Failures are wrapped with the
            // group id in the message, and the connection is closed in the finally block.
            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("dbo.DeleteReminderGroup"))
                {
                    dbc.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbc.AddInParameter("@ReminderGroupID", SqlDbType.Int, reminderGroupID);

                    this.DBEncore.ExecuteNonQuery(dbc);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("ReminderDataAccess: Error in DeleteReminderGroup. ReminderGroupID : " + reminderGroupID, ex);
            }
            finally
            {
                this.DBEncore.Close();
            }
        }

        /// <summary>
        /// Returns number of groups marked as "default" for a company
        /// </summary>
        /// <returns>Integer of count</returns>
        public int GetReminderGroupDefaultsCount()
        {
            // Reads the count of default groups for the current company from a SmallInt output
            // parameter, then converts it to int with GetSafeInt.
            int retVal = 0;

            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("dbo.GetReminderGroupDefaultsCount"))
                {
                    dbc.AddInParameter("@CompanyID", SqlDbType.SmallInt, this.CompanyID);
                    dbc.AddOutParameter("@DefaultsCount", SqlDbType.SmallInt);

                    this.DBEncore.ExecuteNonQuery(dbc);

                    retVal = Utility.GetSafeInt(dbc.GetParameterValue("@DefaultsCount"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("ReminderDataAccess: Error in GetReminderGroupDefaultsByCompany. CompanyID : " + this.CompanyID, ex);
            }
            finally
            {
                this.DBEncore.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Loads one row per template and groups the rows by ReminderGroupID into ReminderGroup
        /// objects, in the order each group first appears. Group fields come from the first row
        /// seen for that group. Rows (5,A), (5,B), (7,C) yield two groups: 5 with templates A and
        /// B, and 7 with C. An empty result gives an empty list, not null.
        /// </summary>
        private IList<ReminderGroup> GetReminderGroupByCompanyIDAndGroupID(int companyID, int reminderGroupID = -1)
        {
            IList<ReminderGroup> remGroups = new List<ReminderGroup>();

            try
            {
                using (ISqlCommandWrapper dbc = this.DBEncore.CreateCommand("dbo.GetReminderGroupsAndTemplates"))
                {
                    // The company id is sent as SmallInt, as in the other group procedures.
                    dbc.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    // Used for selection of template when a reminder group is selected by an individual user
                    if (reminderGroupID > 0)
                    {
                        dbc.AddInParameter("@ReminderGroupID", SqlDbType.Int, reminderGroupID);
                    }
                    using (DataTable dt = this.DBEncore.GetDataTable(dbc))
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            int remGrpID = Utility.GetSafeInt(row["ReminderGroupID"]);
                            // A linear search over the groups built so far means cost grows with
                            // rows times groups. Rows for one group do not need to be adjacent.
                            ReminderGroup remGrp = remGroups.Where(x => x.ID == remGrpID).FirstOrDefault();
                            if (remGrp == null)
                            {
                                remGrp = new ReminderGroup() { ID = Utility.GetSafeInt(row["ReminderGroupID"]),
                                                               Title = Utility.GetSafeString(row["ReminderGroupName"]),
                                                               AutoCreate = Utility.GetSafeBoolean(row["ApplyToNewPatients"])
                                                             };
                                remGroups.Add(remGrp);
                            }

                            // Each row adds exactly one template to its group, so a group's
                            // template count equals its row count.
                            remGrp.ReminderTemplates.Add(new ReminderTemplate()
                            {
                                TemplateID = Utility.GetSafeInt(row["ReminderTemplateID"]),
                                Text = Utility.GetSafeString(row["TemplateText"]),
                                Number = Utility.GetSafeInt(row["OrdinalVal"]),
                                Interval = Utility.GetSafeInt(row["DaysOffsetVal"]),
                                IntervalType = (ReminderIntervalType)Utility.GetSafeInt(row["DaysOffsetReferenceID"])
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message shows "null" for the group id when no group filter was sent.
                throw new DataAccessException(string.Format("ReminderDataAccess: Error in GetReminderGroupsAndTemplates. CompanyID : {0} , ReminderGroupID : {1}"
                                                                , companyID, (reminderGroupID > 0) ? reminderGroupID.ToString() : "null")
                                                            , ex);
            }
            finally
            {
                this.DBEncore.Close();
            }
            return remGroups;
        }

        /// <summary>
        /// The CA2000 suppression matches the fact that the table is returned, so the caller owns
        /// and disposes it.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable GetReminderTemplateDataTable(IList<ReminderTemplate> reminderTemplates)
        {
            // The columns are added in an order that must match dbo.udtReminderTemplate position
            // by position, because SaveReminderGroup sends this table as that type.
            DataTable remTemplates = new DataTable("udtReminderTemplate");
            remTemplates.Columns.Add(new DataColumn("ReminderTemplateID", typeof(int)));
            remTemplates.Columns.Add(new DataColumn("OrdinalVal", typeof(int)));
            remTemplates.Columns.Add(new DataColumn("TemplateText", typeof(string)));
            // Int16 column: an Interval outside −32768 to 32767 fails conversion when assigned to
            // the row below.
            remTemplates.Columns.Add(new DataColumn("DaysOffsetVal", typeof(Int16)));
            remTemplates.Columns.Add(new DataColumn("DaysOffsetReferenceID", typeof(byte)));
            remTemplates.Columns.Add(new DataColumn("ReminderTemplateIdentity", typeof(Guid)));

            foreach (ReminderTemplate remTemplate in reminderTemplates)
            {
                DataRow row = remTemplates.NewRow();
                row["ReminderTemplateID"] = remTemplate.TemplateID;
                row["OrdinalVal"] = remTemplate.Number;
                row["TemplateText"] = remTemplate.Text;
                row["DaysOffsetVal"] = remTemplate.Interval;
                // Stored through a byte column, so only IntervalType values from 0 to 255 convert.
                row["DaysOffsetReferenceID"] = (int)remTemplate.IntervalType;
                row["ReminderTemplateIdentity"] = Guid.NewGuid();

                remTemplates.Rows.Add(row);
            }
            return remTemplates;
        }

        /// <summary>
        /// Builds the rows for the dbo.udtReminder table-valued parameter used by the bulk insert,
        /// with the CA2000 suppression again because the caller owns the returned table.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable GetReminderDataTable(IList<Reminder> reminders)
        {
            // The column order must match dbo.udtReminder position by position. The table is an
            // in-memory carrier only.
            DataTable remindersDataTable = new DataTable("udtReminder");
            remindersDataTable.Columns.Add(new DataColumn("ReminderID", typeof(int)));
            remindersDataTable.Columns.Add(new DataColumn("ReminderText", typeof(string)));
            remindersDataTable.Columns.Add(new DataColumn("PatientID", typeof(int)));
            remindersDataTable.Columns.Add(new DataColumn("DueDate", typeof(DateTime)));
            remindersDataTable.Columns.Add(new DataColumn("ReminderGUID", typeof(Guid)));
            remindersDataTable.Columns.Add(new DataColumn("CreationDate", typeof(DateTime)));
            remindersDataTable.Columns.Add(new DataColumn("Completed", typeof(byte)));
            remindersDataTable.Columns.Add(new DataColumn("CompletedDate", typeof(DateTime)));
            remindersDataTable.Columns.Add(new DataColumn("Increment", typeof(Int16)));
            remindersDataTable.Columns.Add(new DataColumn("Duration", typeof(byte)));
            remindersDataTable.Columns.Add(new DataColumn("LastUpdatedTime", typeof(DateTime)));
            remindersDataTable.Columns.Add(new DataColumn("CreatedByID", typeof(int)));
            remindersDataTable.Columns.Add(new DataColumn("Deleted", typeof(byte)));

            foreach (Reminder reminder in reminders)
            {
                // Cells that are never assigned in this row keep the column default of DBNull.
                // Unset dates and an empty GUID therefore reach SQL Server as NULL without an
                // explicit else branch.
                DataRow row = remindersDataTable.NewRow();
                row["ReminderID"] = reminder.ReminderId;
                row["ReminderText"] = reminder.ReminderText;
                row["PatientID"] = reminder.Patient.PatientID;
                if (Utility.IsSqlDateTime(reminder.DueDate) && (reminder.DueDate != DateTime.MinValue))
                {
                    row["DueDate"] = reminder.DueDate;
                }
                if (reminder.ReminderGUID != Guid.Empty)
                {
                    row["ReminderGUID"] = reminder.ReminderGUID;
                }
                if (Utility.IsSqlDateTime(reminder.CreationDate) && (reminder.CreationDate != DateTime.MinValue))
                {
                    row["CreationDate"] = reminder.CreationDate;
                }
                // Booleans are converted into the byte column on assignment, giving 0 or 1.
                // Deleted below works the same way.
                row["Completed"] = reminder.Completed;
                if (Utility.IsSqlDateTime(reminder.CompletedDate) && (reminder.CompletedDate != DateTime.MinValue))
                {
                    row["CompletedDate"] = reminder.CompletedDate;
                }
                // Increment goes into an Int16 column and DurationType into a byte column, so both
                // must fit those ranges or the assignment throws.
                row["Increment"] = reminder.Increment;
                row["Duration"] = reminder.DurationType;
                if (Utility.IsSqlDateTime(reminder.LastUpdateTime) && (reminder.LastUpdateTime != DateTime.MinValue))
                {
                    row["LastUpdatedTime"] = reminder.LastUpdateTime;
                }
                // Same creator fallback as the single InsertReminder: a CreatedById of 0 or less
                // records the current UserID.
                if (reminder.CreatedById > 0)
                {
                    row["CreatedByID"] = reminder.CreatedById;
                }
                else
                {
                    row["CreatedByID"] = this.UserID;
                }
                row["Deleted"] = reminder.Deleted;

                remindersDataTable.Rows.Add(row);
            }
            return remindersDataTable;
        }
        #endregion ----- Methods -----
    }
}
