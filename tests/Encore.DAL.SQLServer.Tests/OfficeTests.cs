/*
 * Tests OfficeDataAccess and OfficeDataAccessEP against the database. The constructor inserts
 * company 7 and two time zones. Most tests then add offices through AddOfficeWithUser and read
 * them back through the lookup, listing, search, logo, user and company methods. The first call of
 * AddOfficeWithUser also creates person 70 with user admin7 in that office, so lookups by
 * username, person or patient resolve to it. Objects from Offices() act as admin7 of company 7.
 * Tests that capture published events subscribe around the write and unsubscribe in finally, so no
 * handler outlives its test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Settings;
using Encore.DataContainers.UserFields;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class OfficeTests : DatabaseTest
    {
        /// <summary>
        /// Static, so every test in the class shares one value per run. The company row stores it
        /// as text, and the created-event test compares the event's CompanyGuid against it.
        /// </summary>
        private static readonly Guid CompanyGuid = Guid.NewGuid();

        public OfficeTests()
        {
            // The guid is passed as a string cast to object, so it binds as the single @p0
            // parameter.
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName, CompanyTypeID, CountryID, SetupComplete, ServiceAgreementAccepted) VALUES (7, @p0, 'Acme', 2, 1, 1, 1)", (object)CompanyGuid.ToString());
            // Offices are added with zone 5 or 8, and reads resolve these ids to their
            // descriptions and offsets: zone 5 gives Eastern with offset -5.
            StandIn.Sql("INSERT INTO TimeZone (TimeZoneID, Description, Modifier) VALUES (5, 'Eastern', -5), (8, 'Pacific', -8)");
        }

        /// <summary>
        /// Each call returns a new instance, so calls share nothing but what is in the database.
        /// </summary>
        private static OfficeDataAccess Offices()
        {
            return new OfficeDataAccess { Username = "admin7", CompanyID = 7 };
        }

        /// <summary>An office of company 7 with a user (admin7, person 70) in it; returns the office id.</summary>
        private static int AddOfficeWithUser(string name, OfficeTypes type = OfficeTypes.Clinic, bool registered = true, string city = "Boston")
        {
            // The external id is built from the name, so the office "Main" gets "EXT-Main", which
            // the lookup test queries.
            Office office = new Office(type, name) { ToBeRegistered = registered, ExternalId = "EXT-" + name, BillTo = "B1" };
            office.Address.City = city;
            office.Address.State = "MA";
            office.Address.PostalCode = "02110";
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Phone, "555-0100"));
            // Every office added here is in zone 5, which is why listings show Eastern.
            office.TimeZone.Id = 5;
            // AddOffice sets office.Id, which the method returns below.
            Offices().AddOffice(office);
            // The user row is inserted only once, so the user and person 70 stay in the first
            // office added, and later offices of the same test get no user.
            if (Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM Users WHERE UserName = 'admin7'")) == 0)
            {
                // Person 70 links the office to the user, which GetOfficeIdByPersonId(70),
                // GetTzOffsetByPatient(70) and the user listing rely on.
                StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, FirstName, LastName, Registered) VALUES (70, NEWID(), 7, @p0, 'Ann', 'Admin', 1)", office.Id);
                StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName) VALUES (70, 7, 'admin7')");
                // Two role rows, so the user listing reports two roles.
                StandIn.Sql("INSERT INTO PersonRole (PersonID, RoleID) VALUES (70, 1), (70, 2)");
            }

            return office.Id;
        }

        [Fact]
        public void TimeZonesAreListedAndTheUsersOffsetComesFromItsOffice()
        {
            // The office puts admin7 and person 70 in zone 5, so both offset lookups expect -5.
            AddOfficeWithUser("Main");

            IList<EncoreTimeZone> zones = Offices().GetTimeZones();
            EncoreTimeZone offset = Offices().GetTzOffsetByUser("admin7");

            // The assertion expects Eastern (id 5) before Pacific (id 8).
            Assert.Equal(new[] { "Eastern", "Pacific" }, zones.Select(z => z.TimeZoneDescription));
            Assert.Equal(-5, offset.TimeZoneOffset);
            Assert.Equal(-5, Offices().GetTzOffsetByPatient(70).TimeZoneOffset);
        }

        [Fact]
        public void OfficeIsAddedWithItsUserDefinedFieldsAndReadBack()
        {
            AddOfficeWithUser("Main");
            // The first instance is disposed after the definition is added; the key is read back
            // through a separate instance.
            using (CustomFieldDataAccess fields = new CustomFieldDataAccess(null))
            {
                fields.AddUserFieldDefinition(7, new UserFieldDefinition { Label = "Region", ParentEntity = UserFieldDefinitionEntity.Office });
            }

            // Single() holds because this is the only office field defined for company 7, and its
            // key indexes UserDefinedFields below.
            string key = new CustomFieldDataAccess(null).GetUserFieldDefinitions(7, UserFieldDefinitionEntity.Office).Keys.Single();
            List<object> published = new List<object>();
            // The delegate is kept in a variable so Unsubscribe receives the same instance that
            // was subscribed.
            Action<object> handler = published.Add;
            FrameworkEventPublisher.Subscribe(handler);
            Office office = new Office(OfficeTypes.SleepLab, "North Lab") { ExternalId = "N1", BillTo = "B7" };
            office.Address.City = "Salem";
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Phone, "555-0111"));
            office.TimeZone.Id = 8;
            office.UserDefinedFields[key] = "North";
            try
            {
                Offices().AddOffice(office);
            }
            finally
            {
                // Unsubscribing in finally keeps the handler from collecting events of later
                // tests, even when AddOffice throws.
                FrameworkEventPublisher.Unsubscribe(handler);
            }

            Office read = Offices().GetOfficeInfo(office.Id);

            Assert.Equal("North Lab", read.Name);
            Assert.Equal(OfficeTypes.SleepLab, read.Type);
            Assert.Equal("Salem", read.Address.City);
            // The number is written as Phone and read back under Work, so the test pins that type
            // mapping.
            Assert.Equal("555-0111", read.ContactMethods.GetValue(ContactMethodTypes.Work));
            Assert.Equal("Pacific", read.TimeZone.TimeZoneDescription);
            Assert.Equal("B7", read.BillTo);
            Assert.Equal(office.OfficeGuid, read.OfficeGuid);
            Assert.Equal("North", read.UserDefinedFields[key]);
            // Single() requires AddOffice to publish exactly one event, and it must be an
            // OfficeCreatedEvent carrying the company's and the office's GUIDs.
            OfficeCreatedEvent created = Assert.IsType<OfficeCreatedEvent>(published.Single());
            Assert.Equal(CompanyGuid, created.CompanyGuid);
            Assert.Equal(office.OfficeGuid, created.OfficeGuid);
        }

        [Fact]
        public void OfficeWrittenByTheEPClassReadsTheSameThroughTheFullerOne()
        {
            AddOfficeWithUser("Main");
            OfficeDataAccessEP ep = new OfficeDataAccessEP { Username = "admin7", CompanyID = 7 };
            Office office = new Office(OfficeTypes.Clinic, "EP Clinic");
            // The EP class writes Work and Alternate, and the fuller class reads them back as
            // Phone and AlternatePhone, so the two classes map contact types between those names.
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, "555-0122"));
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Alternate, "555-0133"));
            office.TimeZone.Id = 5;

            ep.AddOffice(office);
            office.Name = "EP Clinic 2";
            // The rename goes through UpdateOffice of the same EP instance and must be visible
            // both to the fuller class and to the EP listing below.
            ep.UpdateOffice(office);
            Office read = Offices().GetOfficeInfo(office.Id);

            Assert.Equal("EP Clinic 2", read.Name);
            Assert.Equal("555-0122", read.ContactMethods.GetValue(ContactMethodTypes.Phone));
            Assert.Equal("555-0133", read.ContactMethods.GetValue(ContactMethodTypes.AlternatePhone));
            // Passing the office id narrows the base-info listing to that single office.
            Assert.Equal("EP Clinic 2", ep.GetAllOfficesBaseInfo(7, office.Id, OfficeTypes.Any, null).Single().Name);
        }

        [Fact]
        public void OfficesOfTheCompanyAreListedWithTheirTimeZones()
        {
            AddOfficeWithUser("Main");
            AddOfficeWithUser("Lab", OfficeTypes.SleepLab);

            List<Office> all = Offices().GetAllOffices(7);
            List<Office> labs = Offices().GetAllOffices(7, OfficeTypes.SleepLab);
            // With no arguments the listing still returns both offices of the company this
            // instance was given.
            List<Office> mine = Offices().GetAllOffices();

            // The assertion expects the list ordered by name, so "Lab" comes first, and its zone
            // is Eastern because every office from AddOfficeWithUser uses zone 5.
            Assert.Equal(new[] { "Lab", "Main" }, all.Select(o => o.Name));
            Assert.Equal("Eastern", all[0].TimeZone.TimeZoneDescription);
            Assert.Equal("Lab", labs.Single().Name);
            Assert.Equal(2, mine.Count);
        }

        [Fact]
        public void OfficeDetailIsUpdatedAndReadBackAndTheOfficeRemoved()
        {
            int id = AddOfficeWithUser("Main");
            OfficeDataAccess offices = Offices();

            OfficeDetail detail = offices.GetOfficeDetail(id);
            detail.OfficeName = "Renamed";
            detail.AddressCity = "Lowell";
            // The integer 8 is cast to the TimeZone enum so that it matches the Pacific row's id.
            detail.TimeZone = (Encore.DataContainers.TimeZone)8;
            offices.UpdateOffice(detail);
            OfficeDetail read = offices.GetOfficeDetail(id);
            // The office is removed only after it is read back, so read holds the updated values.
            offices.RemoveOffice(id);

            Assert.False(read.IsNew);
            Assert.Equal("Renamed", read.OfficeName);
            Assert.Equal("Lowell", read.AddressCity);
            Assert.Equal(8, (int)read.TimeZone);
            // After removal, the base-info listing for company 7 with no id and NullOption must be
            // empty.
            Assert.Empty(offices.GetAllOfficesBaseInfo(7, null, OfficeTypes.NullOption, null));
        }

        [Fact]
        public void OfficeIsFoundByIdNameGuidPersonAndExternalId()
        {
            int id = AddOfficeWithUser("Main");
            OfficeDataAccess offices = Offices();
            Guid guid = offices.GetOfficeGuidById(id);

            Assert.NotEqual(Guid.Empty, guid);
            Assert.Equal(id, offices.GetOfficeIDByGuid(guid));
            // An unknown or empty GUID yields 0 rather than an exception.
            Assert.Equal(0, offices.GetOfficeIDByGuid(Guid.Empty));
            Assert.Equal(id, offices.GetOfficeIdByName(7, "Main"));
            Assert.Equal(id, offices.GetOfficeIdByPersonId(70));
            Assert.Equal(id, offices.GetOfficeInfo("admin7").Id);
            Assert.Equal(7, offices.GetCompanyIdByOfficeId(id));
            Assert.Equal("Acme", offices.GetCompanyNameById(7));
            Assert.Equal(OfficeTypes.Clinic, offices.GetOfficeTypeByID(id));
            // Uniqueness is checked per office type: "EXT-Main" is taken for Clinic but still free
            // for SleepLab.
            Assert.False(offices.IsOfficeExternalIDUnique("EXT-Main", OfficeTypes.Clinic, 7));
            Assert.True(offices.IsOfficeExternalIDUnique("EXT-Main", OfficeTypes.SleepLab, 7));
            Assert.Equal(guid, offices.GetOfficeGuidByExternalID("EXT-Main", OfficeTypes.Clinic, 7));
        }

        [Fact]
        public void OfficeSearchPagesTheMatchingOffices()
        {
            AddOfficeWithUser("Alpha", city: "Boston");
            AddOfficeWithUser("Beta", city: "Boston");
            AddOfficeWithUser("Gamma", city: "Salem");

            int pageCount;
            // Two of the three clinics are in Boston. With one result per page the page count is
            // 2, and sorting by OfficeName DESC puts Beta on the first page ahead of Alpha.
            List<OfficeSearchResult> page = Offices().GetOfficeSearchResults("Boston", OfficeTypes.Clinic, true, 0, 1, "OfficeName", "DESC", out pageCount);

            Assert.Equal(2, pageCount);
            Assert.Equal("Beta", page.Single().OfficeName);
            Assert.True(page.Single().IsRegistered);
        }

        [Fact]
        public void SameTypeSearchFindsTheOtherOfficesOfThatTypeWithGridSortAndFilter()
        {
            int alpha = AddOfficeWithUser("Alpha", city: "Boston");
            AddOfficeWithUser("Beta", city: "Boston");
            AddOfficeWithUser("Gamma", city: "Salem");
            AddOfficeWithUser("Delta", OfficeTypes.SleepLab, city: "Boston");
            // The filter keeps only Boston offices, which drops Gamma.
            GridView view = new GridView { FilterExpression = "City == \"Boston\"" };
            view.SortExpressions.Add("OfficeName DESC");

            int others;
            List<OfficeSearchResult> ofSameType = new OfficeDataAccessEP { Username = "admin7", CompanyID = 7 }
                .GetOfficeSearchResultsOfSameType(alpha, 7, true, OfficeTypes.Clinic, 0, 10, view, out others);
            int self;
            // The base class must give the same result as the EP class for the same arguments.
            List<OfficeSearchResult> viaBase = Offices().GetOfficeSearchResultsOfSameType(alpha, 7, true, OfficeTypes.Clinic, 0, 10, view, out self);

            Assert.Equal(1, others);
            Assert.Equal("Beta", ofSameType.Single().OfficeName);
            Assert.Equal("Boston", ofSameType.Single().City);
            Assert.Equal(1, self);
            Assert.Equal("Beta", viaBase.Single().OfficeName);
            // With office id 0 the search returns null, not an empty list.
            Assert.Null(Offices().GetOfficeSearchResultsOfSameType(0, 7, true, OfficeTypes.Clinic, 0, 10, view, out self));
        }

        [Fact]
        public void LogoIsStoredAndReadBack()
        {
            int id = AddOfficeWithUser("Main");

            Offices().SetOfficeLogo(id, new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, Offices().GetOfficeLogo(id));
            // Storing a logo also makes the office info report HasLogo.
            Assert.True(Offices().GetOfficeInfo(id).HasLogo);
        }

        [Fact]
        public void UsersOfAnOfficeComeWithTheRolesTheFilterNames()
        {
            int id = AddOfficeWithUser("Main");

            // The role filter is a comma-separated list of role names. The user matches it and
            // comes back with both of its roles, while "Physician" finds no one even with
            // UserStatus.All.
            IList<UserPersonProfile> users = Offices().GetUsersByOffice(id, UserStatus.Active, "Administrator,Clinician");
            IList<UserPersonProfile> physicians = Offices().GetUsersByOffice(id, UserStatus.All, "Physician");

            UserPersonProfile user = users.Single();
            Assert.Equal("admin7", user.Username);
            Assert.Equal("Ann", user.WhoAmI.FirstName);
            Assert.Equal(2, user.WhoAmI.Roles.Count);
            Assert.Empty(physicians);
        }

        [Fact]
        public void CompanyInfoIsReadAndTheSetupWizardWritesCompanyOfficeAndPerson()
        {
            int id = AddOfficeWithUser("Main");
            // Id is set to the existing office, so the wizard writes over it instead of adding a
            // new one.
            Office office = new Office(OfficeTypes.HomeCare, "Head Office") { Id = id };
            office.ParentCompany.Type = CompanyTypes.HomeCare;
            office.Address.City = "Worcester";
            office.TimeZone.Id = 8;
            Person person = new Person("Anna", "Admin") { PersonsOffice = office };

            Offices().IsertCoFromWizard(person, office, 1033);
            Company company = Offices().GetCompanyInfo("admin7");

            Assert.Equal("Acme", company.Name);
            Assert.True(company.AccountWizardCompleted);
            Assert.True(company.ServiceAgreementCompleted);
            Assert.Equal(Country.UnitedStates, company.ShippedToCountry);
            Assert.Equal("Head Office", Offices().GetOfficeInfo(id).Name);
            // The wizard also updates person 70, the user's person row, so its first name changes.
            Assert.Equal("Anna", StandIn.Sql("SELECT FirstName FROM Person WHERE PersonID = 70"));
            // An unknown username gives a company with Id 0, not null, even from an instance with
            // no username or company set.
            Assert.Equal(0, new OfficeDataAccess().GetCompanyInfo("nobody").Id);
        }

        [Fact]
        public void OfficeBriefsFollowTheStateFilter()
        {
            int main = AddOfficeWithUser("Main");
            AddOfficeWithUser("Old");
            // Removing "Old" leaves it out of the Active briefs but still counted under All.
            Offices().RemoveOffice(Offices().GetOfficeIdByName(7, "Old"));
            // A settings row exists only for Main, so no active office is reported in
            // missingSettings.
            StandIn.Sql("INSERT INTO OfficeSystemSettings (OfficeID) VALUES (@p0)", main);

            List<OfficeBrief> active;
            List<int> missingSettings;
            Offices().GetOfficeBriefs(7, OfficeTypes.NullOption, OfficeStateFilter.Active, out active, out missingSettings);
            List<OfficeBrief> all = Offices().GetOfficeBriefs(OfficeStateFilter.All);

            Assert.Equal("Main", active.Single().OfficeName);
            // The user count is returned as a string; "1" is admin7, the only user in Main.
            Assert.Equal("1", active.Single().QuantityOfficeUsers);
            Assert.Empty(missingSettings);
            Assert.Equal(2, all.Count);
        }

        [Fact]
        public void ReadingAMissingOfficeGivesAnEmptyOffice()
        {
            Assert.Equal(0, Offices().GetOfficeInfo(999).Id);
            // The EP instance here has no CompanyID, and a missing office still gives an empty
            // Office rather than an exception.
            Assert.Equal(0, new OfficeDataAccessEP { Username = "admin7" }.GetOfficeInfo(999).Id);
        }
    }
}
