/*
 * Reads, creates, acknowledges and deletes notifications for patients, companies and physicians.
 * Reads by patient or user wrap each notification in an AccessLevelCarrier, and the paged variants
 * return a page count through an out parameter. Modem notifications for a company have their own
 * paged search with a search type, value, date operator, sort order and sort column.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Security;

namespace Encore.DAL.Interface
{
    public interface INotificationDataAccess
    {
        IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientID, NotificationCategory notificationCategory);

        /// <summary>
        /// page and resultsPerPage pick the page, while orderBy and sortOrder are passed as free
        /// strings.
        /// </summary>
        IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientID, NotificationCategory notificationCategory, int page,
            int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByUser(string username, NotificationCategory notificationCategory, PatientSearchType sType);

        /// <summary>
        /// Takes the search type before the category, the reverse of the order in
        /// GetNotificationsByUser.
        /// </summary>
        IList<AccessLevelCarrier<PatientNotification>> GetNotificationCountsByUser(string username, PatientSearchType sType,
            NotificationCategory notificationCategory, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        void DeleteNotification(int notificationID);

        /// <summary>
        /// Deletes a batch by a list of ids, next to the single-id form above.
        /// </summary>
        void DeleteNotifications(IList<int> ids);

        void AcknowledgeNotification(string userName, int companyID, int notificationID);

        /// <summary>
        /// Takes one NotificationEvent value and returns every NotificationType tied to it as a
        /// concrete List.
        /// </summary>
        List<NotificationType> GetNotificationTypesByEvent(NotificationEvent notificationEvents);

        /// <summary>
        /// Returns void, so its only visible result is whatever ends up in the Notification passed
        /// in.
        /// </summary>
        void GetNotificationDetails(Notification notification);

        void InsertNotification(PatientNotification notification);

        /// <summary>
        /// The bulk insert takes any IEnumerable of the base Notification type and one company id
        /// for the whole batch.
        /// </summary>
        void InsertNotifications(IEnumerable<Notification> notifications, int companyID);

        /// <summary>
        /// InsertNotification is overloaded per notification kind: patient, company and physician.
        /// </summary>
        void InsertNotification(CompanyNotification notification);

        void InsertNotification(PhysicianNotification notification);

        /// <summary>
        /// searchValue is typed object rather than a fixed type, and the total number of records
        /// comes back through an out parameter.
        /// </summary>
        IList<CompanyNotification> GetModemNotificationsForCompanyByUser(string username, int companyID, int pageNumber, int pageSize, ModemNotificationSearchType searchType,
            object searchValue, FilterFunction dateSearchOperator, SortOrder sortOrder, ModemNotificationsSortColumn sortColumn, out int totalNumberOfRecords);

        IList<PriorityItem> GetPriorityItemsByUser(string username, NotificationCategory notificationCategory, PatientSearchType patientGroup);

        void SetCMSAchievedNotificationRequiredFlag(int patientId);
    }
}
