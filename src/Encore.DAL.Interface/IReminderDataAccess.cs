/*
 * Lists, creates, updates and marks reminders, and manages reminder groups. Reads by user wrap
 * each reminder in an AccessLevelCarrier, while reads by patient return plain reminders. The paged
 * forms take a page, a page size and sort strings and return a page count through out. Sort and
 * filter choices are served as string lists, each with a default.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Security;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Reminders, reminder groups and their templates.
    /// </summary>
    public interface IReminderDataAccess
    {
        Reminder GetReminderById(int reminderId);

        /// <summary>
        /// dueDate is nullable, so callers can pass null for it.
        /// </summary>
        IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status statusFilter, DateTime? dueDate, PatientSearchType patientGroupFilter);

        IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status status, ReminderSearchFilters searchFilter, string searchCriteria, PatientSearchType sType, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        IList<Reminder> GetRemindersByPatient(int patientID, Status statusFilter, DateTime? dueDate);

        IList<Reminder> GetRemindersByPatient(int patientId, Status status, int page, int resultsPerPage, string sortColumn, string sortDirection, out int pageCount);

        /// <summary>
        /// Add and Insert both exist; InsertReminder has an overload with a user name and company
        /// id and a batch form taking a list.
        /// </summary>
        void AddReminder(Reminder reminder);

        /// <summary>
        /// Marking a reminder complete or deleted takes only its id.
        /// </summary>
        void CompleteMarkReminder(int reminderID);

        void DeleteMarkReminder(int reminderID);

        IList<string> GetReminderSortByList();

        string GetDefaultReminderSortBy();

        IList<string> GetReminderFilterByList();

        string GetDefaultReminderFilterBy();

        void UpdateReminder(Reminder reminder);

        void InsertReminder(Reminder reminder, string userName, int companyId);

        void InsertReminder(Reminder reminder);

        void InsertReminders(IList<Reminder> reminders);

        ReminderGroup GetReminderGroup(int reminderGroupID);

        IList<ReminderGroup> GetAllReminderGroupsAndTemplates();

        bool IsReminderGroupDefaultPresentForCompany();

        void SaveReminderGroup(ReminderGroup reminderGroup);

        void DeleteReminderGroup(int reminderGroupID);

        /// <summary>
        /// Returns the count as an int, while the presence check above returns only a bool.
        /// </summary>
        int GetReminderGroupDefaultsCount();
    }
}
