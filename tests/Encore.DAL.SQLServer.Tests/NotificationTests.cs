/*
 * Tests NotificationDataAccess. It covers inserting patient, physician and company notifications
 * singly or in bulk, reading them per patient, per user or per company with paging, counting and
 * priority flags, and acknowledging or deleting them. The constructor seeds people and four
 * NotificationTypes rows. Each row ties a NotificationType to a category, an event, an optional
 * description and an optional count group, and the categories, reasons and flags asserted below
 * line up with these rows. Most tests use _access, built for nurse in company 1, and attach
 * patients with the For extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Security;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class NotificationTests : DatabaseTest
    {
        private readonly NotificationDataAccess _access = new NotificationDataAccess { Username = "nurse", CompanyID = 1 };

        public NotificationTests()
        {
            Seed.People();
            // The type ids are the enum values passed as parameters. Compliance and ApneaAlert
            // share a category, while Message and ResyncRequest share an event.
            StandIn.Sql("INSERT INTO NotificationTypes (NotificationTypeID, NotificationCategoryID, NotificationEventID, Description, CountGroup) VALUES " +
                "(@p0, 1, 1, 'CMSComplianceAchievedNotification', 'Usage'), (@p1, 3, 2, NULL, 'MessagePhysician'), (@p2, 1, 1, 'Leak', 'Health'), " +
                "(@p3, 2, 2, NULL, NULL)",
                (int)NotificationType.Compliance, (int)NotificationType.Message, (int)NotificationType.ApneaAlert, (int)NotificationType.ResyncRequest);
        }

        [Fact]
        public void PatientNotificationIsInsertedAndReadBackByPatient()
        {
            PatientNotification notification = PatientNote(NotificationType.Compliance, "30 days compliant");
            notification.EffectiveDateRangeStart = new DateTime(2026, 1, 1);
            // Gives the nurse an access level on patient 20, which reads back as
            // AccessLevelTypes.Clinical on the carrier.
            StandIn.Sql("INSERT INTO PatientAccessLevel (UserID, PatientID, AccessLevelID) SELECT UserID, 20, 2 FROM Users WHERE UserName = 'nurse'");

            // InsertNotification fills ID and DateCreated on the object passed in.
            _access.InsertNotification(notification);
            AccessLevelCarrier<PatientNotification> read = _access.GetNotificationsByPatient(Seed.PatientID, NotificationCategory.None).Single();

            Assert.True(notification.ID > 0);
            Assert.True(notification.DateCreated > DateTime.Now.AddMinutes(-5));
            Assert.Equal(AccessLevelTypes.Clinical, read.AccessLevel);
            Assert.Equal(notification.ID, read.Item.ID);
            Assert.Equal(NotificationType.Compliance, read.Item.Type);
            // Category was never set on the object, yet it reads back as Patient.
            Assert.Equal(NotificationCategory.Patient, read.Item.Category);
            Assert.True(read.Item.DisplayCompliance);
            Assert.Equal("30 days compliant", read.Item.Data);
            Assert.Equal(new DateTime(2026, 1, 1), read.Item.EffectiveDateRangeStart);
            // The unset end of the effective range reads back as null.
            Assert.Null(read.Item.EffectiveDateRangeEnd);
            Assert.Equal(Seed.PatientGuid, read.Item.Patient.AssociatedPerson.GUID);
            Assert.Equal("Brown", read.Item.Patient.AssociatedPerson.LastName);
            Assert.Equal("555-0120", read.Item.Patient.AssociatedPerson.ContactMethods.Single().Value);
            Assert.Equal("Acme DME", read.Item.Patient.AssociatedPerson.PersonsOffice.ParentCompany.Name);
            Assert.Equal(1, read.Item.Patient.DmeOffice.ParentCompany.Id);
            Assert.Equal(new DateTime(2025, 12, 1), read.Item.Patient.SetupDate);
        }

        [Fact]
        public void PatientNotificationsArePagedAndFilteredByCategory()
        {
            for (int i = 0; i < 3; i++)
            {
                _access.InsertNotification(PatientNote(NotificationType.ApneaAlert, "alert " + i));
            }
            // A second access object for doc adds a physician message, so the patient has
            // notifications in both categories.
            new NotificationDataAccess { Username = "doc" }.InsertNotification(new PhysicianNotification { PatientId = Seed.PatientID, Type = NotificationType.Message, Data = "call me" });

            int pageCount;
            // Three patient alerts with page size 2 make ceil(3/2) = 2 pages. Page 2, sorted by
            // creation time ascending, holds only the third alert.
            var page = _access.GetNotificationsByPatient(Seed.PatientID, NotificationCategory.Patient, 2, 2, "DateCreated", "Ascending", out pageCount);
            // The Physician filter keeps only doc's message.
            var physician = _access.GetNotificationsByPatient(Seed.PatientID, NotificationCategory.Physician);

            Assert.Equal(2, pageCount);
            Assert.Equal("alert 2", page.Single().Item.Data);
            Assert.Equal("call me", physician.Single().Item.Data);
        }

        [Fact]
        public void UserSeesTheNotificationsOfTheirPatientsAndOnlyMessagesFromTheSleepDoctorsCompany()
        {
            _access.InsertNotification(PatientNote(NotificationType.ApneaAlert, "alert"));
            new NotificationDataAccess { Username = "doc" }.InsertNotification(new PhysicianNotification { PatientId = Seed.PatientID, Type = NotificationType.Message, Data = "from doc" });
            _access.InsertNotification(new PhysicianNotification { PatientId = Seed.PatientID, Type = NotificationType.Message, Data = "from nurse" });
            // For, chained onto an initializer, points this alert at the other patient.
            _access.InsertNotification(new PatientNotification { Type = NotificationType.ApneaAlert, Data = "other patient" }.For(Seed.OtherPatientID));

            var all = _access.GetNotificationsByUser("nurse", NotificationCategory.None, PatientSearchType.AllPatients);
            var mine = _access.GetNotificationsByUser("nurse", NotificationCategory.None, PatientSearchType.Mine);

            // The nurse's own message is left out while doc's is included, and AllPatients also
            // brings in the other patient's alert.
            Assert.Equal(new[] { "alert", "from doc", "other patient" }, all.Select(n => n.Item.Data).OrderBy(s => s));
            // Mine drops the other patient, who isn't among the nurse's patients.
            Assert.Equal(new[] { "alert", "from doc" }, mine.Select(n => n.Item.Data).OrderBy(s => s));
            // An empty username is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => _access.GetNotificationsByUser("", NotificationCategory.None, PatientSearchType.AllPatients));
        }

        [Fact]
        public void CountsPerPatientComeFromTheCacheWithTheirFlags()
        {
            _access.InsertNotification(PatientNote(NotificationType.Compliance, "usage"));
            _access.InsertNotification(PatientNote(NotificationType.ApneaAlert, "health"));
            // ResyncRequest's type row has no CountGroup, and the other patient, whose only
            // notification this is, is absent from the counts.
            _access.InsertNotification(new PatientNotification { Type = NotificationType.ResyncRequest }.For(Seed.OtherPatientID));

            int pageCount;
            // A parameterless instance is used. The single result's ID is the patient id, and its
            // flags mark which kinds that patient has.
            var counts = new NotificationDataAccess().GetNotificationCountsByUser("nurse", PatientSearchType.AllPatients, NotificationCategory.None, 1, 10, "LastName", "Ascending", out pageCount);

            PatientNotification flags = counts.Single().Item;
            Assert.Equal(1, pageCount);
            Assert.Equal(Seed.PatientID, flags.ID);
            // Usage and Health line up with the CountGroup values of Compliance and ApneaAlert.
            // Nothing seeded falls under prescriptions or messages.
            Assert.True(flags.UsageFlag && flags.HealthFlag && flags.DisplayCompliance);
            Assert.False(flags.PrescriptionFlag || flags.MessageFlag);
        }

        [Fact]
        public void PriorityItemsFlagTheKindsOfUnreadNotifications()
        {
            _access.InsertNotification(PatientNote(NotificationType.ApneaAlert, "leak"));
            _access.InsertNotification(PatientNote(NotificationType.Compliance, "cms"));

            PriorityItem item = _access.GetPriorityItemsByUser("nurse", NotificationCategory.None, PatientSearchType.AllPatients).Single();

            Assert.Equal(Seed.PatientID, item.Patient.AssociatedPerson.Id);
            // Leak lines up with the ApneaAlert row's description and CMS compliance with the
            // Compliance row's, while no AHI notification was inserted.
            Assert.True(item.HasLeakNotifications && item.HasCMSComplianceNotifications);
            Assert.False(item.HasAHINotifications);
            Assert.True(item.CriticalDate > DateTime.Now.AddMinutes(-5));
        }

        [Fact]
        public void NotificationsAreDeletedAndAcknowledged()
        {
            var notes = Enumerable.Range(0, 4).Select(i => PatientNote(NotificationType.ApneaAlert, "n" + i)).ToList();
            // Passing the method group inserts each note and fills in its ID for the calls below.
            notes.ForEach(_access.InsertNotification);

            _access.DeleteNotification(notes[0].ID);
            _access.DeleteNotifications(new List<int> { notes[1].ID, notes[2].ID });
            _access.AcknowledgeNotification("nurse", 1, notes[3].ID);

            // One single delete and one batch delete remove three notes. The acknowledged fourth
            // is still listed, and its Acknowledged column is 1.
            Assert.Equal("n3", _access.GetNotificationsByPatient(Seed.PatientID, NotificationCategory.None).Single().Item.Data);
            Assert.Equal(1, Convert.ToInt32(StandIn.Sql("SELECT Acknowledged FROM Notifications WHERE NotificationID = @p0", notes[3].ID)));
            Assert.True(_access.LastMyDayAction > DateTime.UtcNow.AddMinutes(-5));
        }

        [Fact]
        public void BulkInsertStoresSupportedCategoriesUnderTheCompany()
        {
            // Category is set explicitly on each item for the bulk insert, and the item with
            // Category None is expected to be skipped.
            var patient = new PatientNotification { Category = NotificationCategory.Patient, Type = NotificationType.ApneaAlert, Data = "p" }.For(Seed.PatientID);
            var dme = new CompanyNotification(0) { Category = NotificationCategory.DME, Type = NotificationType.ResyncRequest, Data = "EN-1" };
            var physician = new PhysicianNotification { Category = NotificationCategory.Physician, PatientId = Seed.OtherPatientID, Type = NotificationType.Message, Data = "ph" };
            var none = new CompanyNotification(0) { Category = NotificationCategory.None, Data = "skipped" };

            // Every stored row goes under company 1, the second argument.
            _access.InsertNotifications(new Notification[] { patient, dme, physician, none }, 1);

            // Rows are joined in text order as text:patient, so the DME row shows an empty patient
            // and the None row is absent: "EN-1:;p:20;ph:21".
            Assert.Equal("EN-1:;p:20;ph:21", StandIn.Sql("SELECT group_concat(NotificationText || ':' || COALESCE(PatientID, ''), ';') FROM (SELECT * FROM Notifications WHERE CompanyID = 1 ORDER BY NotificationText)"));
        }

        [Fact]
        public void NotificationTypesAreFoundByEventAndDetailsFillTheNotification()
        {
            // The event mask ORs two flags, and only the Message and ResyncRequest types come
            // back, in that order.
            List<NotificationType> types = _access.GetNotificationTypesByEvent(NotificationEvent.MessageReceived | NotificationEvent.PatientChanged);
            Notification notification = new CompanyNotification(1) { Type = NotificationType.ResyncRequest };
            // Fills Category and Reason of the passed notification from its type, so ResyncRequest
            // gives DME and MessageReceived.
            _access.GetNotificationDetails(notification);

            Assert.Equal(new[] { NotificationType.Message, NotificationType.ResyncRequest }, types.ToArray());
            Assert.Equal(NotificationCategory.DME, notification.Category);
            Assert.Equal(NotificationEvent.MessageReceived, notification.Reason);
        }

        [Fact]
        public void CompanyModemNotificationsArePagedNewestFirst()
        {
            for (int i = 0; i < 3; i++)
            {
                _access.InsertNotification(new CompanyNotification(1) { Type = NotificationType.ResyncRequest, Data = "EN-" + i });
                // Backdates each notice to a later day than the one before, so creation order
                // matches text order.
                StandIn.Sql("UPDATE Notifications SET DateCreated = @p0 WHERE NotificationText = @p1", new DateTime(2026, 1, 1 + i), "EN-" + i);
            }

            int total;
            // Asks for page 1 of size 2 with no search filter, newest first: total is 3 and the
            // page holds EN-2 then EN-1.
            IList<CompanyNotification> page = _access.GetModemNotificationsForCompanyByUser("nurse", 1, 1, 2, ModemNotificationSearchType.None, null,
                FilterFunction.Equal, SortOrder.Descending, ModemNotificationsSortColumn.DateCreated, out total);

            Assert.Equal(3, total);
            Assert.Equal(new[] { "EN-2", "EN-1" }, page.Select(n => n.Data));
            Assert.Equal(1, page[0].CompanyID);
            Assert.Equal(new DateTime(2026, 1, 3), page[0].DateCreated);
        }

        [Fact]
        public void CmsAchievedFlagIsSetForThePatient()
        {
            // Sets CMSComplianceAchieved to 1 in the patient's PatientSummarizedData row.
            _access.SetCMSAchievedNotificationRequiredFlag(Seed.PatientID);

            Assert.Equal(1, Convert.ToInt32(StandIn.Sql("SELECT CMSComplianceAchieved FROM PatientSummarizedData WHERE PatientID = @p0", Seed.PatientID)));
        }

        private static PatientNotification PatientNote(NotificationType type, string text)
        {
            return new PatientNotification { Type = type, Data = text }.For(Seed.PatientID);
        }
    }

    internal static class PatientNotificationExtensions
    {
        /// <summary>
        /// Sets the patient id on the notification's existing Patient.AssociatedPerson and returns
        /// the same instance, so the call can follow an object initializer.
        /// </summary>
        public static PatientNotification For(this PatientNotification notification, int patientID)
        {
            notification.Patient.AssociatedPerson.Id = patientID;
            return notification;
        }
    }
}
