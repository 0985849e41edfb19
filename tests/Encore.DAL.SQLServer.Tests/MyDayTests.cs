/*
 * Tests the MyDay data access, which counts, lists, details, acknowledges and deletes a user's
 * notifications and reminders per patient and per navigation item type. The constructor seeds
 * people, then adds two apnea alerts for Seed.PatientID, a first-use notice for
 * Seed.OtherPatientID, one company upgrade notice and one reminder for patient 21. The
 * notifications go through NotificationDataAccess and the reminder through raw SQL. Each test
 * reads through _myDay, built for nurse in company 1, so the expected counts follow directly from
 * that seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class MyDayTests : DatabaseTest
    {
        /// <summary>
        /// These are the two item types most tests ask about: the alerts belong to one patient and
        /// the reminder to the other.
        /// </summary>
        private static readonly IList<MyDayNavItemType> AlertsAndReminders = new List<MyDayNavItemType> { MyDayNavItemType.ApneaAlert, MyDayNavItemType.Reminders };

        private readonly MyDayDataAccess _myDay = new MyDayDataAccess { Username = "nurse", CompanyID = 1 };

        public MyDayTests()
        {
            Seed.People();
            NotificationDataAccess notifications = new NotificationDataAccess { Username = "nurse" };
            notifications.InsertNotification(Note(NotificationType.ApneaAlert, "apnea 1", Seed.PatientID));
            notifications.InsertNotification(Note(NotificationType.ApneaAlert, "apnea 2", Seed.PatientID));
            notifications.InsertNotification(Note(NotificationType.FirstUse, "first use", Seed.OtherPatientID));
            notifications.InsertNotification(new CompanyNotification(1) { Type = NotificationType.AvaliableUpgrade, Data = "upgrade" });
            // Patient 21 is the patient the reminder tests read as Seed.OtherPatientID, and
            // CreateById 10 is expected back as Seed.NurseID.
            StandIn.Sql("INSERT INTO Reminder (ReminderGUID, PatientID, CompanyID, CreationDate, DueDate, ReminderText, Increment, DurationType, CreateById) " +
                "VALUES (@p0, 21, 1, @p1, @p2, 'call', 2, 2, 10)", Guid.NewGuid(), new DateTime(2026, 1, 1), new DateTime(2026, 1, 8));
        }

        [Fact]
        public void CountsAreCopiedOntoTheMatchingNavItems()
        {
            // Each item's Value names the enum member whose count it receives. Nothing is seeded
            // for ChangeMode, which starts at 7.
            IList<MyDayNavDataItem> nav = new List<MyDayNavDataItem>
            {
                new MyDayNavDataItem { Value = "ApneaAlert" }, new MyDayNavDataItem { Value = "Reminders" },
                new MyDayNavDataItem { Value = "AvaliableUpgrade" }, new MyDayNavDataItem { Value = "ChangeMode", UnreadCount = 7 },
            };

            // nav is passed by ref and filled in place: 2 apnea alerts, 1 reminder and 1 upgrade.
            // ChangeMode keeps its 7 because no count matches it.
            _myDay.GetItemCounts(PatientSearchType.AllPatients, "nurse", ref nav, Status.Unread);

            Assert.Equal(new[] { 2, 1, 1, 7 }, nav.Select(n => n.UnreadCount));
        }

        [Fact]
        public void ReadsGoToTheCacheWhenAsked()
        {
            IList<MyDayNavDataItem> nav = new List<MyDayNavDataItem> { new MyDayNavDataItem { Value = "FirstUse" } };

            // This cache-backed instance has no username or company of its own. With Mine, the
            // first-use notice belongs to a patient outside the nurse's own, so the count is 0;
            // AllPatients then gives 1.
            new MyDayDataAccess { GoToCache = true }.GetItemCounts(PatientSearchType.Mine, "nurse", ref nav, Status.Unread);

            Assert.Equal(0, nav[0].UnreadCount);
            new MyDayDataAccess { GoToCache = true }.GetItemCounts(PatientSearchType.AllPatients, "nurse", ref nav, Status.Unread);
            Assert.Equal(1, nav[0].UnreadCount);
        }

        [Fact]
        public void PatientListIsPagedWithItsTotal()
        {
            int total;
            // Uses page size 1, sorted by last name. Two patients have items, so total is 2: page
            // 1 holds the reminder's patient and page 2 the apnea patient.
            IList<MyDayPatientInfo> first = _myDay.GetPatientList(AlertsAndReminders, PatientSearchType.AllPatients, "nurse", Status.Unread, 1, 1, "LastName", "Ascending", out total);
            IList<MyDayPatientInfo> second = _myDay.GetPatientList(AlertsAndReminders, PatientSearchType.AllPatients, "nurse", Status.Unread, 2, 1, "LastName", "Ascending", out total);

            Assert.Equal(2, total);
            Assert.Equal("Adams", first.Single().LastName);
            // AvailableItems carries the kind of item this patient has, here only reminders.
            Assert.Equal(MyDayNavItemType.Reminders, first.Single().AvailableItems);
            MyDayPatientInfo brown = second.Single();
            Assert.Equal(MyDayNavItemType.ApneaAlert, brown.AvailableItems);
            Assert.Equal(Seed.PatientGuid, brown.PatientGuid);
            Assert.Equal("555-0120", brown.HomePhone);
            Assert.Equal("P-20", brown.PatientUUID);
            Assert.Equal(new DateTime(2025, 12, 1), brown.SetupDate);
            Assert.False(brown.HasPhoto);
        }

        [Fact]
        public void CompanyItemsAreListed()
        {
            int total;
            // Passes culture code 1033 and Status.All. The one company notice is the only item of
            // type AvaliableUpgrade, so total is 1.
            MyDayCompanyItem item = _myDay.GetCompanyItems(new List<MyDayNavItemType> { MyDayNavItemType.AvaliableUpgrade }, PatientSearchType.AllPatients, "nurse",
                Status.All, 1033, 1, 10, "Date", "Descending", out total).Single();

            Assert.Equal(1, total);
            Assert.Equal(MyDayNavItemType.AvaliableUpgrade, item.NavType);
            Assert.Equal("upgrade", item.Text);
            Assert.False(item.Acknowledged || item.Deleted);
        }

        [Fact]
        public void DetailTotalsCountEachTypeForThePatient()
        {
            // Acknowledging one of the two alerts keeps TotalCount at 2 and drops UnreadCount to
            // 1.
            new NotificationDataAccess { Username = "nurse" }.AcknowledgeNotification("nurse", 1, FirstNotificationID("apnea 1"));

            // Reminders are requested too, but this patient has none, so only the apnea count
            // comes back.
            MyDayItemDetailCount count = _myDay.GetDetailTotals(AlertsAndReminders, Status.All, "nurse", Seed.PatientID).Single();

            Assert.Equal(MyDayNavItemType.ApneaAlert, count.NavType);
            Assert.Equal(2, count.TotalCount);
            Assert.Equal(1, count.UnreadCount);
        }

        [Fact]
        public void RemindersOfThePatientAreDetailed()
        {
            Reminder reminder = _myDay.GetRemindersDetail(Status.Unread, "nurse", Seed.OtherPatientID).Single();

            Assert.Equal("call", reminder.ReminderText);
            Assert.Equal(new DateTime(2026, 1, 8), reminder.DueDate);
            Assert.Equal(2, reminder.Increment);
            // DurationType 2 from the seed reads back as DurationTypes.Weeks, and Increment keeps
            // its value of 2.
            Assert.Equal(DurationTypes.Weeks, reminder.DurationType);
            Assert.Equal(Seed.NurseID, reminder.CreatedById);
            Assert.False(reminder.Completed);
        }

        [Fact]
        public void NotificationsOfOneNavTypeAreDetailed()
        {
            IList<PatientNotification> detail = _myDay.GetNotificationsDetail(MyDayNavItemType.ApneaAlert, Status.Unread, "nurse", Seed.PatientID);

            // Sorted before comparing because the read order isn't part of the check.
            Assert.Equal(new[] { "apnea 1", "apnea 2" }, detail.Select(n => n.Data).OrderBy(s => s));
            Assert.All(detail, n => Assert.Equal(Seed.PatientID, n.Patient.AssociatedPerson.Id));
            // The first-use notice belongs to the other patient, so this patient's first-use
            // detail is empty.
            Assert.Empty(_myDay.GetNotificationsDetail(MyDayNavItemType.FirstUse, Status.Unread, "nurse", Seed.PatientID));
        }

        [Fact]
        public void AcknowledgedItemsAreNoLongerUnread()
        {
            // Acknowledges the patient's unread apnea alerts for company 1 and stamps
            // LastMyDayAction in UTC.
            _myDay.AcknowledgeByPatient(new List<MyDayNavItemType> { MyDayNavItemType.ApneaAlert }, Status.Unread, "nurse", 1, Seed.PatientID);

            Assert.Empty(_myDay.GetNotificationsDetail(MyDayNavItemType.ApneaAlert, Status.Unread, "nurse", Seed.PatientID));
            Assert.True(_myDay.GetNotificationsDetail(MyDayNavItemType.ApneaAlert, Status.All, "nurse", Seed.PatientID).All(n => n.Acknowledged));
            Assert.True(_myDay.LastMyDayAction > DateTime.UtcNow.AddMinutes(-5));
        }

        [Fact]
        public void DeletedItemsAreGoneAndOtherCompaniesCannotDelete()
        {
            // User doc in company 3 deletes nothing, since the reminder is still there afterwards.
            _myDay.DeleteByPatient(AlertsAndReminders, Status.All, "doc", 3, Seed.OtherPatientID);
            Assert.Single(_myDay.GetRemindersDetail(Status.All, "nurse", Seed.OtherPatientID));

            // The nurse in company 1 removes the reminder. The first-use notice survives because
            // FirstUse isn't among the requested types.
            _myDay.DeleteByPatient(AlertsAndReminders, Status.All, "nurse", 1, Seed.OtherPatientID);

            Assert.Empty(_myDay.GetRemindersDetail(Status.All, "nurse", Seed.OtherPatientID));
            Assert.Single(_myDay.GetNotificationsDetail(MyDayNavItemType.FirstUse, Status.All, "nurse", Seed.OtherPatientID));
        }

        /// <summary>
        /// Patient.AssociatedPerson already exists on a new PatientNotification here, so only its
        /// Id needs setting.
        /// </summary>
        private static PatientNotification Note(NotificationType type, string text, int patientID)
        {
            PatientNotification notification = new PatientNotification { Type = type, Data = text };
            notification.Patient.AssociatedPerson.Id = patientID;
            return notification;
        }

        private static int FirstNotificationID(string text)
        {
            // Finds the id by the notification's text, so the texts used with it must be unique in
            // the seed.
            return Convert.ToInt32(StandIn.Sql("SELECT NotificationID FROM Notifications WHERE NotificationText = @p0", (object)text));
        }
    }
}
