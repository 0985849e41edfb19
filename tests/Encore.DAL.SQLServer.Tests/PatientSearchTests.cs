/*
 * Integration tests for patient search in the SQL Server data layer. They cover the internal
 * search, scoped by the user's office, access filter or own patients, and the external search,
 * scoped by which offices authorized the caller's company. The constructor seeds three more
 * patients on top of Seed.People. The helpers then build user profiles and grid views whose sort
 * and filter expressions drive each search. Each test checks filtering, sorting, paging, the total
 * count and the grid column values against that seeded data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Prescription;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PatientSearchTests : DatabaseTest
    {
        /// <summary>
        /// Each test in this class uses this accessor for company 1, unless it builds its own for
        /// the partner company.
        /// </summary>
        private readonly PatientDataAccess _access = new PatientDataAccess { Username = "nurse", CompanyID = 1, CultureCode = 1033 };

        /// <summary>
        /// xUnit builds a new instance for each test, so this seeding runs before every test.
        /// </summary>
        public PatientSearchTests()
        {
            Seed.People();
            // Offices 3 and 4 belong to company 1. The nurse profile sits in office 3, and office
            // 4 holds the inactive patient Evans and is also the sleep lab in the grid test.
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime, Registered) " +
                "VALUES (3, 1, 1, 6, @p0, 'North', @p1, 1), (4, 1, 1, 6, @p2, 'South', @p1, 1)", Guid.NewGuid(), DateTime.Now, Guid.NewGuid());
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, City) VALUES (7, 1, 'Erie'), (8, 1, 'Erie'), (9, 1, 'York')");
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, ContactInformationID, FirstName, LastName) VALUES " +
                "(22, @p0, 1, 3, 7, 'Cy', 'Clark'), (23, @p1, 1, 3, 8, 'Di', 'Dunn'), (24, @p2, 1, 4, 9, 'Ed', 'Evans')", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            // Moving seeded persons 20 and 21 into office 3 with an Erie address gives office 3
            // four Erie patients: Adams, Brown, Clark and Dunn. The paging and count assertions
            // rely on that.
            StandIn.Sql("UPDATE Person SET OfficeID = 3, ContactInformationID = 7 WHERE PersonID IN (20, 21)");
            // Patient 24 is inserted with Active = 0, so only the Archived searches return Evans.
            // Any search of active patients leaves Evans out.
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, PatientUUID, SetupDate, Active) VALUES (22, 1, 'P-22', @p0, 1), (23, 1, 'P-23', @p0, 1), (24, 1, 'P-24', @p0, 0)",
                new DateTime(2026, 1, 1));
        }

        /// <summary>
        /// Builds the internal caller. The access filter and office type vary per test, while the
        /// office (3) and company (1) match the seeded rows.
        /// </summary>
        private static UserPersonProfile Nurse(PatientAccessFilter filter, OfficeTypes officeType)
        {
            Person nurse = new Person("Nina", "Nurse") { Id = Seed.NurseID };
            nurse.PersonsOffice.Id = 3;
            nurse.PersonsOffice.Type = officeType;
            nurse.PersonsOffice.ParentCompany.Id = 1;
            return new UserPersonProfile("nurse", nurse) { PatientAccessFilter = filter };
        }

        /// <summary>
        /// Inserts partner company 5, its user and authorization rows from offices 3 and 4, so
        /// every call adds company 5 again and each test calls it once. The partner's own office Id
        /// is left unset, so external results can come only from the authorizing offices.
        /// </summary>
        private static UserPersonProfile Partner()
        {
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName) VALUES (5, @p0, 'Partner Lab')", Guid.NewGuid());
            StandIn.Sql("INSERT INTO Users (UserID, UserName, CompanyID) VALUES (50, 'partner', 5)");
            StandIn.Sql("INSERT INTO ExternalAuthorization (OfficeID, AuthorizedCompanyID, AccessLevelID) VALUES (3, 5, 1), (4, 5, 1)");
            Person partner = new Person("Pia", "Partner") { Id = 50 };
            partner.PersonsOffice.ParentCompany.Id = 5;
            partner.PersonsOffice.Type = OfficeTypes.SleepLab;
            return new UserPersonProfile("partner", partner);
        }

        /// <summary>
        /// Wraps a single "Field DIRECTION" sort and a grid filter expression. A null filter leaves
        /// the search unfiltered.
        /// </summary>
        private static GridView View(string sort, string filter)
        {
            GridView view = new GridView { FilterExpression = filter };
            view.SortExpressions.Add(sort);
            return view;
        }

        [Fact]
        public void InternalSearchFiltersSortsAndPages()
        {
            int results;
            var columns = new List<string> { "PatientFirstName", "PatientLastName", "City", "FacilityPatientID", "HasModem" };

            // Page index 1 with size 2 is zero-based. The four Erie matches sorted descending are
            // Dunn, Clark, Brown, Adams, so the second page is Brown, Adams.
            List<PatientSearchResults> page = _access.SearchInternalPatients(PatientSearchType.SearchAll, Nurse(PatientAccessFilter.Open, OfficeTypes.DMEOFFICE), 1, 2,
                View("PatientLastName DESC", "City == \"Erie\""), 1, true, out results, columns);

            // results is the total match count before paging, which is 4 rather than the 2 rows on
            // the page.
            Assert.Equal(4, results);
            Assert.Equal(new[] { "Brown", "Adams" }, page.Select(p => p.PatientLastName));
            Assert.Equal("Erie", page[0].City);
            Assert.Equal("P-20", page[0].FacilityPatientID);
            Assert.False(page[0].HasModem);
            Assert.Equal(Seed.PatientID, page[0].PatientID);
            Assert.Equal(Seed.PatientGuid.ToString(), page[0].PatientGUID, StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void InternalSearchOfArchivedPatientsReadsTheInactiveOnes()
        {
            int results;

            // With the count flag set to false, results comes back as 0 even though one archived
            // row is returned.
            List<PatientSearchResults> archived = _access.SearchInternalPatients(PatientSearchType.Archived, Nurse(PatientAccessFilter.Open, OfficeTypes.DMEOFFICE), 0, 10,
                View("PatientFullName ASC", null), 1, false, out results, new List<string> { "PatientFullName", "PatientLastName" });

            Assert.Equal("Evans", archived.Single().PatientLastName);
            Assert.Equal(0, results);
        }

        [Fact]
        public void InternalSearchIsLimitedToTheUsersOfficeOrOwnPatients()
        {
            // Assigns Dunn to user 10. The Mine search below returns only that patient, so user 10
            // must be the nurse's user.
            StandIn.Sql("INSERT INTO UserPatients (UserID, PatientID) VALUES (10, 23)");
            int results;
            var columns = new List<string> { "PatientLastName" };

            var office = _access.SearchInternalPatients(PatientSearchType.AllPatients, Nurse(PatientAccessFilter.Office, OfficeTypes.DMEOFFICE), 0, 10,
                View("PatientLastName ASC", null), 1, true, out results, columns);
            var mine = _access.SearchInternalPatients(PatientSearchType.Mine, Nurse(PatientAccessFilter.Open, OfficeTypes.DMEOFFICE), 0, 10,
                View("PatientLastName ASC", null), 1, true, out results, columns);

            // The Office filter keeps the active patients of office 3. Evans is in office 4 and
            // inactive, so Evans is absent.
            Assert.Equal(new[] { "Adams", "Brown", "Clark", "Dunn" }, office.Select(p => p.PatientLastName));
            Assert.Equal("Dunn", mine.Single().PatientLastName);
        }

        [Fact]
        public void InternalSearchWithAnUnknownSortFieldFails()
        {
            int results;

            // A sort field outside the known grid columns makes the search throw
            // DataAccessException instead of returning rows.
            Assert.Throws<DataAccessException>(() => _access.SearchInternalPatients(PatientSearchType.AllPatients, Nurse(PatientAccessFilter.Open, OfficeTypes.DMEOFFICE), 0, 10,
                View("Nonsense ASC", null), 1, true, out results, new List<string> { "PatientLastName" }));
        }

        [Fact]
        public void GridSearchesShowThePatientsCareTeamTherapyAndNamesInTheCallersCulture()
        {
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, FirstName, LastName, Title) VALUES (40, @p0, 1, 'Paula', 'Primary', 'MD')", Guid.NewGuid());
            // GenderID 2 makes patient 20 match the Female filter. PcpID 40 and SleepLabID 4 feed
            // the PCP and SleepLab columns, which read Primary and South.
            StandIn.Sql("UPDATE Person SET GenderID = 2 WHERE PersonID = 20; UPDATE Patient SET PcpID = 40, SleepLabID = 4 WHERE PatientID = 20");
            // These translation rows are for culture 1036 while both searches ask for 1033. The
            // expected Female, AutoCPAP and REMstar Auto show that the other culture's names must
            // not appear.
            StandIn.Sql("INSERT INTO GenderTranslations VALUES (2, 1036, 'Femme'); INSERT INTO UnitModeTranslations VALUES (2, 1036, 'CPAP auto')");
            int device = new DeviceDefinitionDataAccess().InsertDevice("admin", null, "REMstar Auto", null, "RS", "", (DeviceCategory)0, false);
            StandIn.Sql("INSERT INTO DeviceTranslations VALUES (@p0, 1036, 'REMstar auto')", device);
            StandIn.Sql("INSERT INTO Equipment (EquipmentID, EquipmentGUID, CompanyID, EquipmentTypeID, Description) VALUES (8, @p0, 1, 1, 'Nasal pillows')", Guid.NewGuid());
            StandIn.Sql("INSERT INTO Interaction (InteractionID, InteractionGUID, PatientID, InteractionTypeID, InteractionTime) VALUES (60, @p0, 20, 4, @p2), (61, @p1, 20, 10, @p2)",
                Guid.NewGuid(), Guid.NewGuid(), new DateTime(2026, 1, 2));
            // The type 1 prescription supplies the Device and DeviceMode columns, and the type 3
            // one supplies the Mask column through equipment 8.
            StandIn.Sql("INSERT INTO Prescriptions (InteractionID, PrescriptionTypeID, DeviceID, UnitModeID, EquipmentID) VALUES (60, 1, @p0, 2, NULL), (61, 3, NULL, NULL, 8)", device);
            // PressureMax 12 passes the PressureMax > 10 filter and UsageDays 26 passes UsageDays
            // >= 20. The CMS compliance value of 75 shows up as Achieved with Best30EndDate as its
            // date.
            StandIn.Sql("INSERT INTO PatientSummarizedData (PatientID, PressureMin, PressureMax, UsagePercentage, UsageDays, CMSCompliancePercentage, Best30EndDate) " +
                "VALUES (20, 4.5, 12, 87, 26, 75, @p0)", new DateTime(2026, 1, 31));
            StandIn.Sql("INSERT INTO Modem (ModemSerialNumber, EncoreID, CompanyID, PatientID) VALUES ('M-20', 'E-20', 1, 20)");
            // A factory gives each search its own fresh column list, so appending PatientUDF1 for
            // the external call leaves the internal list unchanged.
            Func<List<string>> columns = () => new List<string> { "Gender", "DeviceMode", "Device", "Mask", "PressureMin", "PressureMax", "UsagePercentage", "UsageDays",
                "Clinician", "SleepPhysician", "PCP", "SleepLab", "EncoreID", "CMSCompliance", "CMSComplianceDate" };
            int results;

            var internalPage = _access.SearchInternalPatients(PatientSearchType.SearchAll, Nurse(PatientAccessFilter.Open, OfficeTypes.DMEOFFICE), 0, 10,
                View("Mask ASC", "PressureMax > 10 && Gender == \"Female\""), 1033, true, out results, columns());
            var externalPage = new PatientDataAccess { Username = "partner", CompanyID = 5, CultureCode = 1033 }.SearchExternalPatients(PatientSearchType.AllPatients,
                Partner(), 0, 10, View("DeviceMode DESC", "UsageDays >= 20"), 1033, true, out results,
                columns().Concat(new[] { "PatientUDF1" }).ToList());

            // The internal and external paths must yield the same patient and identical grid
            // values.
            foreach (PatientSearchResults p in new[] { internalPage.Single(), externalPage.Single() })
            {
                Assert.Equal(new object[] { Seed.PatientID, "Female", "AutoCPAP", "REMstar Auto", "Nasal pillows", 4.5m, 12m, (byte)87, (byte)26 },
                    new object[] { p.PatientID, p.Gender, p.DeviceMode, p.Device, p.Mask, p.PressureMin, p.PressureMax, p.UsagePercentage, p.UsageDays });
                Assert.Equal(new[] { "Nurse", "Doctor", "Primary", "South", "E-20", "Achieved" },
                    new[] { p.ClinicianLastName, p.SleepPhysicianLastName, p.PCPLastName, p.SleepLab, p.EncoreID, p.CMSCompliance });
                Assert.Equal(new DateTime(2026, 1, 31), p.CMSComplianceDate);
            }
        }

        [Fact]
        public void ExternalSearchReadsTheActiveOrArchivedPatientsOfOfficesThatAuthorizedTheCompany()
        {
            int results;
            var access = new PatientDataAccess { Username = "partner", CompanyID = 5, CultureCode = 1033 };
            UserPersonProfile partner = Partner();

            // The Erie matches from offices 3 and 4 sorted ascending are Adams, Brown, Clark,
            // Dunn. Page index 1 with size 1 is therefore Brown, out of 4 in total.
            List<PatientSearchResults> page = access.SearchExternalPatients(
                PatientSearchType.AllPatients, partner, 1, 1, View("PatientLastName ASC", "City == \"Erie\""), 1, true, out results,
                new List<string> { "PatientLastName", "CompanyName" });
            List<PatientSearchResults> archived = access.SearchExternalPatients(PatientSearchType.Archived, partner, 0, 10,
                View("PatientLastName ASC", null), 1, false, out int none, new List<string> { "PatientLastName" });

            Assert.Equal(4, results);
            Assert.Equal("Brown", page.Single().PatientLastName);
            // CompanyName is the owning company of the patient's office, company 1, not the
            // partner company making the search.
            Assert.Equal("Acme DME", page.Single().CompanyName);
            // Evans is archived in office 4, which also authorized company 5, so the external
            // Archived search returns Evans as well.
            Assert.Equal("Evans", archived.Single().PatientLastName);
        }
    }
}
