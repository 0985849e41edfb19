/*
 * Exercises PatientDataAccess's patient lists, clinician briefs, user assignment, owner lookups,
 * patient groups and physician search against a database that every test seeds the same way. The
 * constructor runs Seed.People(). It then adds a third, inactive patient (person 22) and three
 * notification types, and StandIn.Sql runs each raw statement with its trailing values bound in
 * order to @p0, @p1 and so on. Each test makes one or more calls, then asserts on the returned
 * rows, the out counts, or on table contents read back through StandIn.Sql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PatientListTests : DatabaseTest
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own access
        /// object set to user "nurse" and company 1.
        /// </summary>
        private readonly PatientDataAccess _access = new PatientDataAccess { Username = "nurse", CompanyID = 1 };

        public PatientListTests()
        {
            Seed.People();
            // Person 22 gets a new GUID on each run. Its Patient row has Active = 0, so the
            // AllPatients calls below count only two records, while the SearchAll last-name filter
            // and the cached Archived search still find it.
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, FirstName, LastName) VALUES (22, @p0, 1, 'Cy', 'Clark')", Guid.NewGuid());
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, ClinicianID, PatientUUID, Active) VALUES (22, 1, 10, 'P-22', 0)");
            // Notify uses type 1, which shows up in the LowHoursOfUse count, and type 3, which
            // sets the minute-ventilation flag. Type 2 stays unused, so a flag that reads every
            // type would show up as a wrong tidal-volume flag.
            StandIn.Sql("INSERT INTO NotificationTypes (NotificationTypeID, NotificationCategoryID, NotificationEventID, Description) VALUES (1, 1, 1, 'LowHoursOfUse'), (2, 1, 1, 'TidalVolumeTrend'), (3, 1, 1, 'MinuteVentilationTrend')");
        }

        /// <summary>
        /// The notification is stamped with the current time, so tests only need to pick the
        /// patient and the type.
        /// </summary>
        private void Notify(int patientId, int typeId)
        {
            StandIn.Sql("INSERT INTO Notifications (NotificationTypeID, PatientID, DateCreated) VALUES (@p0, @p1, @p2)", typeId, patientId, DateTime.Now);
        }

        [Fact]
        public void PatientListIsFilteredSortedPagedAndCounted()
        {
            int pageCount, recordCount;
            // Two active patients, one per page, sorted ascending by last name: page 2 holds the
            // second patient. This overload reports only recordCount.
            IList<PatientUsage> page = _access.GetPatientList(PatientSearchType.AllPatients, FilterType.None, "", 2, 1, "LastName", "Ascending", out recordCount);
            // The "Cl" last-name filter under SearchAll matches the inactive person 22.
            // FacilityPatientID on the result is read from PatientUUID 'P-22'.
            IList<PatientUsage> filtered = _access.GetPatientList(PatientSearchType.SearchAll, FilterType.LastName, "Cl", 1, 10, "LastName", "Ascending", false, out pageCount, out recordCount);
            // The returned list is discarded, and this call overwrites the out values set by the
            // filtered search, so the pageCount and recordCount asserted below are from this call.
            _access.GetPatientList(PatientSearchType.AllPatients, FilterType.None, "", 1, 1, "LastName", "Descending", true, out pageCount, out recordCount);

            Assert.Equal("Brown", page.Single().LastName);
            Assert.Equal("Clark", filtered.Single().LastName);
            Assert.Equal("P-22", filtered.Single().FacilityPatientID);
            // Two active records at one per page give two pages.
            Assert.Equal(2, pageCount);
            Assert.Equal(2, recordCount);
        }

        [Fact]
        public void PatientListCountsTheOtherScopes()
        {
            // One type-1 notification for the seeded patient makes the LowHoursOfUse count exactly
            // 1.
            Notify(Seed.PatientID, 1);
            IDictionary<PatientSearchType, int> counts;

            // This overload fills a per-scope count dictionary that leaves out the scope that was
            // asked for, so AllPatients has no key while the other scopes have keys even when
            // their count is 0.
            IList<PatientUsage> mine = _access.GetPatientList(PatientSearchType.AllPatients, FilterType.None, null, out counts);

            Assert.Equal(new[] { "Adams", "Brown" }, mine.Select(p => p.LastName));
            Assert.Equal("Doctor", mine[1].ReferringPhysicianLastName);
            Assert.Equal(1, counts[PatientSearchType.LowHoursOfUse]);
            Assert.Equal(0, counts[PatientSearchType.TherapyDiscontinued]);
            Assert.False(counts.ContainsKey(PatientSearchType.AllPatients));
        }

        [Fact]
        public void PatientListFromTheCacheReadsTheSearchColumns()
        {
            int pageCount, recordCount;
            // The cache-backed class takes the same arguments. The Archived scope returns only the
            // inactive patient, with company name and clinician last name filled in.
            IList<PatientUsage> list = new PatientDataAccessFromCache { Username = "nurse", CompanyID = 1 }
                .GetPatientList(PatientSearchType.Archived, FilterType.None, "", 1, 10, "LastName", "Ascending", false, out pageCount, out recordCount);

            Assert.Equal("Clark", list.Single().LastName);
            Assert.Equal("Acme DME", list.Single().CompanyName);
            Assert.Equal("Nurse", list.Single().ClinicianLastName);
            Assert.Equal(1, recordCount);
        }

        [Fact]
        public void ClinicianBriefListsAlertsWithTheirOwnFlags()
        {
            // A type-3 notification must set only the minute-ventilation flag. The tidal-volume
            // flag stays false because each flag follows its own notification type.
            Notify(Seed.PatientID, 3);

            PatientBrief brief = _access.GetPatientBriefByClinician(Seed.NurseID, PatientBriefFilterType.WithNotifications).Single();

            Assert.Equal(Seed.PatientGuid, brief.PersonGUID);
            Assert.True(brief.HasChangeinMinuteVentilationNotifications);
            Assert.False(brief.HasChangeinTidalVolumeNotifications);
            // Once the seeded patient has a notification, the nurse's WithoutNotifications brief
            // comes back empty.
            Assert.Empty(_access.GetPatientBriefByClinician(Seed.NurseID, PatientBriefFilterType.WithoutNotifications));
        }

        [Fact]
        public void PatientsAreAssignedTransferredAndUnassigned()
        {
            // Both AssignPatientToUser overloads are used, one with and one without the acting
            // username.
            _access.AssignPatientToUser(Seed.PatientID, Seed.NurseID);
            _access.AssignPatientToUser(Seed.OtherPatientID, Seed.NurseID, "nurse");
            // TransferPatient moves the other patient's assignment from the nurse to the doctor,
            // so "Mine" then lists only the seeded patient, and UserPatients keeps a single row
            // for patient 21 with UserID 30.
            _access.TransferPatient(Seed.OtherPatientID, Seed.NurseID, Seed.DoctorID);
            int recordCount;

            Assert.Equal("Brown", _access.GetPatientList(PatientSearchType.Mine, FilterType.None, "", 1, 10, "LastName", "Ascending", out recordCount).Single().LastName);
            // Convert.ToInt64 makes whatever numeric type the scalar comes back as comparable with
            // the long literal.
            Assert.Equal(30L, Convert.ToInt64(StandIn.Sql("SELECT UserID FROM UserPatients WHERE PatientID = 21")));

            // One removal for a single user and one for all users of a patient together leave
            // UserPatients empty.
            _access.UnassignPatientFromUser(Seed.PatientID, Seed.NurseID);
            _access.UnassignAllUsersFromPatient(Seed.OtherPatientID);
            Assert.Equal(0L, Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM UserPatients")));
        }

        [Fact]
        public void PatientsAreListedByOwnerAsLastCommaFirst()
        {
            // Patient 20 gets a PCP, sleep lab 5 and insurer 8, and person 21 is put in office 3,
            // so each owner lookup below returns one known patient.
            StandIn.Sql("UPDATE Patient SET PcpID = 30, SleepLabID = 5, PrimaryInsuranceProviderID = 8 WHERE PatientID = 20");
            StandIn.Sql("UPDATE Person SET OfficeID = 3 WHERE PersonID = 21");

            // DataValue is formatted "Last, First", and rows come sorted by last name.
            Assert.Equal(new[] { "Adams, Al", "Brown, Pat" }, _access.GetPatientsAssignedToPhysician(Seed.DoctorID).Select(p => p.DataValue));
            Assert.Equal(Seed.PatientID, _access.GetPatientsAssignedToSleepLab(5).Single().DataID);
            Assert.Equal(Seed.PatientID, _access.GetPatientsAssignedToInsuranceProvider(8).Single().DataID);
            Assert.Equal(Seed.OtherPatientID, _access.GetPatientsAssignedToOffice(3).Single().DataID);
            Assert.Equal(new[] { "Adams, Al", "Brown, Pat" }, _access.GetPatientsAssignedToCompany().Select(p => p.DataValue));
            Assert.Equal(2, _access.GetPatientList("nurse").Count);
            Assert.Equal(2, _access.GetPatientSearchList("nurse").Count);
        }

        [Fact]
        public void PatientGroupsAreAssignedAndSearched()
        {
            // Group 3 belongs to company 2. It is offered in the assignment but is missing from
            // the company-1 results read back.
            StandIn.Sql("INSERT INTO PatientGroup (GroupID, CompanyID, GroupName) VALUES (1, 1, 'Night owls'), (2, 1, 'Nappers'), (3, 2, 'Other company')");

            Assert.True(_access.UpdatePatientGroupAssignment(1, Seed.PatientID, new List<int> { 1, 2, 3 }));
            IList<PatientGroup> groups = _access.GetPatientGroups(Seed.PatientID, "nurse");
            int pageCount;
            // Search "N", page 2 of size 1, sorted by GroupName: of the two matching groups, the
            // second alphabetically is returned, and there are 2 pages.
            IList<PatientGroup> second = _access.GetPatientGroupSearchResults(1, "N", 2, 1, "GroupName", "Ascending", out pageCount);

            Assert.Equal(new[] { "Nappers", "Night owls" }, groups.Select(g => g.Name));
            Assert.Equal("Night owls", second.Single().Name);
            Assert.Equal(2, pageCount);
        }

        [Fact]
        public void AuthorizedPhysiciansAreSearchedWithTheirAddress()
        {
            // The doctor's contact row, physician row and company are all in company 2. The
            // AuthorizedPhysician row is what makes the doctor appear in a company-1 search for
            // "Doc".
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, City) VALUES (9, 2, 'Erie')");
            StandIn.Sql("UPDATE Person SET ContactInformationID = 9 WHERE PersonID = 30");
            StandIn.Sql("INSERT INTO Physician (PhysicianID, CompanyID, UPIN, GroupPractice) VALUES (30, 2, 'U30', 'Sleep Group')");
            StandIn.Sql("INSERT INTO AuthorizedPhysician (CompanyID, PhysicianID) VALUES (1, 30)");
            int pageCount;

            PhysicianSearchResult physician = _access.GetPatientPhysicianSearchResults("Doc", 1, 10, "LastName", "Ascending", out pageCount).Single();

            Assert.Equal("U30", physician.UniquePhysicianId);
            Assert.Equal("Erie", physician.PhysicianAddressCity);
            Assert.Equal("Sleep Group", physician.PhysicianOfficeName);
            Assert.Equal(1, pageCount);
        }
    }
}
