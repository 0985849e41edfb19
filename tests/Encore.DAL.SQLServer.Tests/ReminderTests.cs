/*
 * Tests ReminderDataAccess for one nurse in company 1. It covers adding, reading, completing,
 * updating, deleting and bulk-inserting reminders, paged and filtered listing, reading through the
 * cache-backed variant, and reminder groups with their templates. It also checks that a user of
 * another company cannot read a reminder. Add builds a reminder for a patient and saves it through
 * the shared _access, which fills in the ID and GUID that later reads use.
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
    public class ReminderTests : DatabaseTest
    {
        /// <summary>
        /// Built once per test instance with the nurse's user ID; every helper and test goes
        /// through it.
        /// </summary>
        private readonly ReminderDataAccess _access = new ReminderDataAccess { Username = "nurse", CompanyID = 1, UserID = Seed.NurseID };

        public ReminderTests()
        {
            Seed.People();
        }

        private Reminder Add(int patientId, string text, DateTime due)
        {
            Reminder reminder = new Reminder { ReminderText = text, DueDate = due };
            // The patient is set through the reminder's existing Patient object; only its
            // PatientID is given.
            reminder.Patient.PatientID = patientId;
            _access.AddReminder(reminder);
            return reminder;
        }

        [Fact]
        public void AddedReminderIsReadBackWithItsPatientAndAccessLevel()
        {
            Reminder added = Add(Seed.PatientID, "Call about mask", new DateTime(2026, 4, 1));

            Reminder read = _access.GetReminderById(added.ReminderId);
            // Listing by user brings the patient's contact details, sleep doctor and UUID from the
            // seeded data, along with the user's access level.
            AccessLevelCarrier<Reminder> byUser = _access.GetRemindersByUser("nurse", Status.Pending, new DateTime(2026, 4, 30), PatientSearchType.AllPatients).Single();

            Assert.NotEqual(Guid.Empty, added.ReminderGUID);
            Assert.Equal("Call about mask", read.ReminderText);
            Assert.Equal(new DateTime(2026, 4, 1), read.DueDate);
            Assert.Equal(Seed.PatientGuid, read.Patient.GUID);
            Assert.Equal("555-0120", byUser.Item.Patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Home));
            Assert.Equal("Doctor", byUser.Item.Patient.SleepDoc.AssociatedPerson.LastName);
            Assert.Equal("P-20", byUser.Item.PatientUUID);
            Assert.Equal(AccessLevelTypes.Clinical, byUser.AccessLevel);
            Assert.Equal(added.ReminderId, byUser.Item.ReminderId);
        }

        [Fact]
        public void RemindersAreCompletedUpdatedAndDeleted()
        {
            Reminder first = Add(Seed.PatientID, "first", new DateTime(2026, 4, 1));
            Reminder second = Add(Seed.PatientID, "second", new DateTime(2026, 4, 2));
            second.ReminderText = "second, moved";
            second.DueDate = new DateTime(2026, 5, 2);

            _access.CompleteMarkReminder(first.ReminderId);
            _access.UpdateReminder(second);

            // Completing keeps the reminder but marks it as done.
            Assert.True(_access.GetReminderById(first.ReminderId).Completed);
            // Pending excludes the completed first reminder, so only the updated second one is
            // listed; All returns both.
            Assert.Equal("second, moved", _access.GetRemindersByPatient(Seed.PatientID, Status.Pending, null).Single().ReminderText);
            Assert.Equal(2, _access.GetRemindersByPatient(Seed.PatientID, Status.All, null).Count);
            // These actions update LastMyDayAction, which is checked against the last minute in
            // UTC.
            Assert.True(_access.LastMyDayAction > DateTime.UtcNow.AddMinutes(-1));

            // Deleting the second reminder leaves only the first for the patient.
            _access.DeleteMarkReminder(second.ReminderId);
            Assert.Equal("first", _access.GetRemindersByPatient(Seed.PatientID, Status.All, null).Single().ReminderText);
        }

        [Fact]
        public void RemindersAreInsertedOneByOneAndInBulk()
        {
            // InsertReminder keeps the Completed flag and date that are given.
            Reminder one = new Reminder { ReminderText = "one", DueDate = new DateTime(2026, 6, 1), Completed = true, CompletedDate = new DateTime(2026, 6, 2) };
            one.Patient.PatientID = Seed.PatientID;
            _access.InsertReminder(one);
            var bulk = new List<Reminder> { new Reminder { ReminderText = "two", DueDate = new DateTime(2026, 6, 3) }, new Reminder { ReminderText = "three", DueDate = new DateTime(2026, 6, 4) } };
            bulk.ForEach(r => r.Patient.PatientID = Seed.OtherPatientID);
            _access.InsertReminders(bulk);

            Assert.True(_access.GetReminderById(one.ReminderId).Completed);
            // The stored creator ID is 10, although the reminder object set none.
            Assert.Equal(10L, Convert.ToInt64(StandIn.Sql("SELECT CreateById FROM Reminder WHERE ReminderID = @p0", one.ReminderId)));
            // Bulk-inserted reminders read back in the order they were given.
            Assert.Equal(new[] { "two", "three" }, _access.GetRemindersByPatient(Seed.OtherPatientID, Status.Pending, null).Select(r => r.ReminderText));
        }

        [Fact]
        public void RemindersArePagedSortedAndFilteredByPatientName()
        {
            Add(Seed.PatientID, "a", new DateTime(2026, 4, 3));
            Add(Seed.PatientID, "b", new DateTime(2026, 4, 1));
            Add(Seed.OtherPatientID, "c", new DateTime(2026, 4, 2));
            int pageCount;

            // Sorted by due date ascending, the patient's reminders are b then a, so page 2 with
            // one item per page holds only a.
            IList<Reminder> page = _access.GetRemindersByPatient(Seed.PatientID, Status.Pending, 2, 1, "DueDate", "Ascending", out pageCount);
            // The patient-name filter "Ad" matches only the other patient's reminder c. This call
            // overwrites pageCount, and the value is 1.
            IList<AccessLevelCarrier<Reminder>> adams = _access.GetRemindersByUser("nurse", Status.Pending, ReminderSearchFilters.PatientName, "Ad", PatientSearchType.AllPatients, 1, 10, "DueDate", "Descending", out pageCount);

            Assert.Equal("a", page.Single().ReminderText);
            Assert.Equal("c", adams.Single().Item.ReminderText);
            Assert.Equal(1, pageCount);
        }

        [Fact]
        public void RemindersFromTheCacheAreReadThroughTheCacheProcedures()
        {
            Add(Seed.PatientID, "a", new DateTime(2026, 4, 3));
            // GoToCache makes this variant read through its cache path; the reminder added
            // directly must still show up.
            var cache = new ReminderDataAccessFromCache { Username = "nurse", CompanyID = 1, GoToCache = true };
            int pageCount;

            Assert.Equal("a", cache.GetRemindersByPatient(Seed.PatientID, Status.All, 1, 10, "DueDate", "Ascending", out pageCount).Single().ReminderText);
            Assert.Equal("a", cache.GetRemindersByUser("nurse", Status.All, ReminderSearchFilters.DueDate, null, PatientSearchType.AllPatients, 1, 10, "DueDate", "Ascending", out pageCount).Single().Item.ReminderText);
        }

        [Fact]
        public void ReminderGroupWithTemplatesIsSavedUpdatedAndDeleted()
        {
            ReminderGroup group = new ReminderGroup { Title = "New CPAP", AutoCreate = true };
            group.ReminderTemplates.Add(new ReminderTemplate { Number = 1, Text = "Day 3 call", Interval = 3, IntervalType = ReminderIntervalType.SetupDate });
            group.ReminderTemplates.Add(new ReminderTemplate { Number = 2, Text = "Day 30 call", Interval = 30, IntervalType = ReminderIntervalType.SetupDate });
            _access.SaveReminderGroup(group);

            // Index 1 is the day-30 template, which is edited, while index 0 is removed.
            ReminderGroup saved = _access.GetAllReminderGroupsAndTemplates().Single();
            saved.ReminderTemplates[1].Text = "Day 31 call";
            saved.ReminderTemplates.RemoveAt(0);
            // Saving the group without the removed template deletes that template; the edited one
            // keeps its interval of 30.
            _access.SaveReminderGroup(saved);
            ReminderGroup updated = _access.GetReminderGroup(saved.ID);

            // Saving a group makes a reminder group default present for the company, and it is
            // counted once.
            Assert.True(_access.IsReminderGroupDefaultPresentForCompany());
            Assert.Equal(1, _access.GetReminderGroupDefaultsCount());
            Assert.Equal("New CPAP", updated.Title);
            Assert.Equal("Day 31 call", updated.ReminderTemplates.Single().Text);
            Assert.Equal(30, updated.ReminderTemplates.Single().Interval);

            _access.DeleteReminderGroup(saved.ID);
            Assert.Empty(_access.GetAllReminderGroupsAndTemplates());
            // Deleting the only group also removes the default.
            Assert.False(_access.IsReminderGroupDefaultPresentForCompany());
        }

        [Fact]
        public void SortAndFilterChoicesAreOffered()
        {
            Assert.Contains(_access.GetDefaultReminderSortBy(), _access.GetReminderSortByList());
            // The filter choices come in this fixed order.
            Assert.Equal(new[] { "Pending", "Completed", "All" }, _access.GetReminderFilterByList());
        }

        [Fact]
        public void ReminderOfAnotherCompanyIsNotRead()
        {
            Reminder added = Add(Seed.PatientID, "secret", new DateTime(2026, 4, 1));

            // A user of company 2 gets an empty reminder with ID 0, rather than the company 1
            // reminder or an exception.
            Assert.Equal(0, new ReminderDataAccess { Username = "doc", CompanyID = 2 }.GetReminderById(added.ReminderId).ReminderId);
        }
    }
}
