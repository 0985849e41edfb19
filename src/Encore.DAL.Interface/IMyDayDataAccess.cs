/*
 * Backs a per-user daily work view: item counts per navigation entry, paged patient and company
 * lists, per-patient detail totals, reminders and notifications, and bulk acknowledge or delete
 * for one patient. Every call takes a user name and a Status filter. Several calls take a list of
 * MyDayNavItemType values that picks the item kinds involved.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;

namespace Encore.DAL.Interface
{
    public interface IMyDayDataAccess
    {
        /// <summary>
        /// Returns nothing; the counts reach the caller through navData, which is passed by ref and
        /// so must be assigned before the call.
        /// </summary>
        void GetItemCounts(PatientSearchType searchType, string userName, ref IList<MyDayNavDataItem> navData, Status status);

        /// <summary>
        /// page and pageSize select one page, orderBy and sortOrder are strings, and the out
        /// recordCount reports a total alongside the page.
        /// </summary>
        IList<MyDayPatientInfo> GetPatientList(IList<MyDayNavItemType> itemTypes, PatientSearchType st, string userName, Status status, int page,
            int pageSize, string orderBy, string sortOrder, out int recordCount);

        /// <summary>
        /// Takes the same paging arguments as GetPatientList plus an integer culture LCID.
        /// </summary>
        IList<MyDayCompanyItem> GetCompanyItems(IList<MyDayNavItemType> itemTypes, PatientSearchType st, string userName, Status status,
            int cultureLCID, int page, int pageSize, string orderBy, string sortOrder, out int recordCount);

        IList<MyDayItemDetailCount> GetDetailTotals(IList<MyDayNavItemType> itemTypes, Status status, string userName, int patientID);

        IList<Reminder> GetRemindersDetail(Status status, string userName, int patientID);

        IList<PatientNotification> GetNotificationsDetail(MyDayNavItemType navType, Status status, string userName, int patientID);

        /// <summary>
        /// Acknowledge and delete share one signature, scoping the change by item types, status,
        /// user, company and patient.
        /// </summary>
        void AcknowledgeByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyID, int patientID);

        void DeleteByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyID, int patientID);
    }
}
