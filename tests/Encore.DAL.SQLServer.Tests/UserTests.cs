using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Encore.DAL.SQLServer.EDIBulkExport;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class UserTests : DatabaseTest
    {
        internal static int CompanyId;
        internal static int OfficeId;
        internal static int OtherOfficeId;

        public UserTests()
        {
            Seed();
        }

        /// <summary>
        /// A company with two home-care offices and one sleep lab.
        /// </summary>
        internal static void Seed()
        {
            CompanyId = Convert.ToInt32(StandIn.Sql("INSERT INTO Company (CompanyGUID, CompanyName, CompanyTypeID, ShipToCompanyID, CountryID) VALUES (NEWID(), 'Acme Care', 1, 'SHIP1', 2); SELECT CAST(SCOPE_IDENTITY() AS INT)"));
            OfficeId = AddOffice("Main Office", 2, "Canada");
            OtherOfficeId = AddOffice("North Office", 2, "Canada");
            AddOffice("Sleep Lab", 3, "Canada");
            StandIn.Sql("INSERT INTO Person (PersonGUID, CompanyID, OfficeID, FirstName, LastName) VALUES (NEWID(), @p0, @p1, 'Ada', 'Admin'); INSERT INTO Users (UserID, CompanyID, UserName) VALUES (SCOPE_IDENTITY(), @p0, 'admin')", CompanyId, OfficeId);
        }

        internal static int AddOffice(string name, int type, string country)
        {
            int contact = Convert.ToInt32(StandIn.Sql("INSERT INTO ContactInformation (CompanyID, Country, PostalCode) VALUES (@p0, @p1, 'K1A'); SELECT CAST(SCOPE_IDENTITY() AS INT)", CompanyId, country));
            return Convert.ToInt32(StandIn.Sql("INSERT INTO Office (CompanyID, ContactInformationID, OfficeTypeID, TimeZoneID, OfficeGUID, OfficeName, LastUpdateTime) VALUES (@p0, @p1, @p2, 4, NEWID(), @p3, GETDATE()); SELECT CAST(SCOPE_IDENTITY() AS INT)", CompanyId, contact, type, name));
        }

        internal static UserDataAccess Users()
        {
            return new UserDataAccess { Username = "admin", CompanyID = CompanyId };
        }

        internal static UserPersonProfile NewProfile(string username, params EncoreRoleType[] roles)
        {
            Person person = new Person("Ann", username);
            person.PersonsOffice.Id = OfficeId;
            person.ContactMethods.Add(new Encore.DataContainers.ContactMethodData(ContactMethodTypes.Email, username + "@acme.test"));
            UserPersonProfile profile = new UserPersonProfile(username, person) { Password = "Secret1", ExternalId = "X-" + username, PatientAccessFilter = PatientAccessFilter.Office };
            foreach (EncoreRoleType role in roles)
            {
                person.Add(EncorePersonRole.Factory(role, person));
            }

            Assert.True(Users().CreateUserPerson(profile, 90));
            return profile;
        }

        internal static byte[] Sha1(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(Encoding.ASCII.GetBytes(text));
            }
        }

        [Fact]
        public void CreatedUserComesBackAsProfileWithRolesAndOffice()
        {
            UserPersonProfile created = NewProfile("nurse", EncoreRoleType.Clinician, EncoreRoleType.OfficeAdministrator);

            UserPersonProfile read = Users().GetProfile("nurse");

            Assert.Equal(created.WhoAmI.Id, read.WhoAmI.Id);
            Assert.Equal("Main Office", read.WhoAmI.PersonsOffice.Name);
            Assert.Equal(CompanyId, read.WhoAmI.PersonsOffice.ParentCompany.Id);
            Assert.Equal("Canada", read.WhoAmI.PersonsOffice.Address.Country);
            Assert.Equal("nurse@acme.test", read.WhoAmI.ContactMethods.GetValue(ContactMethodTypes.Email));
            Assert.Equal(PatientAccessFilter.Office, read.PatientAccessFilter);
            Assert.Equal(new[] { EncoreRoleType.Clinician, EncoreRoleType.OfficeAdministrator }, read.WhoAmI.Roles.Select(r => r.RoleType).ToArray());
            Assert.Equal(Sha1("Secret1"), Users().GetPasswordHash("nurse"));
        }

        [Fact]
        public void TakenUserNameIsNotCreatedTwice()
        {
            NewProfile("nurse");
            UserPersonProfile again = new UserPersonProfile("nurse", new Person("B", "C")) { Password = "x" };
            again.WhoAmI.PersonsOffice.Id = OfficeId;

            Assert.False(Users().CreateUserPerson(again, 90));
            Assert.Equal("", Users().GetProfile("nobody").Username);
        }

        [Fact]
        public void ProfileByIdAndPersonByUserIdReadTheSameUser()
        {
            int id = NewProfile("nurse").WhoAmI.Id;

            Assert.Equal("nurse", Users().GetProfile(id).Username);
            Person person = Users().GetPersonByUserId(id);
            Assert.Equal(id, person.Id);
            Assert.Equal(OfficeId, person.PersonsOffice.Id);
        }

        [Fact]
        public void UpdatedUserIsReadBackWithNewNameRolesAndPassword()
        {
            UserPersonProfile profile = NewProfile("nurse", EncoreRoleType.Clinician);
            profile.Username = "nurse2";
            profile.WhoAmI.LastName = "Smith";
            profile.Status = UserStatus.Inactive;
            profile.WhoAmI.Roles.Clear();
            profile.WhoAmI.Add(EncorePersonRole.Factory(EncoreRoleType.ClinicalAssistant, profile.WhoAmI));

            Assert.True(Users().UpdateUserPerson("nurse", profile, true, Sha1("New2")));

            UserPersonProfile read = Users().GetProfile("nurse2");
            Assert.Equal("Smith", read.WhoAmI.LastName);
            Assert.True(read.Inactive);
            Assert.Equal(new[] { EncoreRoleType.ClinicalAssistant }, Users().GetUserRoles("nurse2").ToArray());
            Assert.True(Users().IsPasswordInHistory("nurse2", Sha1("New2")));
            Assert.False(Users().IsPasswordInHistory("nurse2", Sha1("Other")));
        }

        [Fact]
        public void UserIsAddedFromEntityWithGeneratedName()
        {
            Guid officeGuid = new Guid((string)StandIn.Sql("SELECT CAST(OfficeGUID AS NVARCHAR(36)) FROM Office WHERE OfficeID = @p0", OfficeId));
            NewProfile("jdoe");
            Person person = new Person("John", "Doe");
            person.PersonsOffice.OfficeGuid = officeGuid;
            UserPersonProfile profile = null;

            Users().AddUser(person, ref profile, "pw", new List<Encore.EDI.DataContainers.EncoreRoleType> { Encore.EDI.DataContainers.EncoreRoleType.Clinician }, true, "EXT9");

            Assert.Equal("jdoe1", profile.Username);
            Assert.Equal(person.Id, Users().GetClinicianIDByUser("jdoe1"));
            Assert.Equal(new[] { EncoreRoleType.Clinician }, Users().GetUserRoles("jdoe1").ToArray());
            Guid guid; int id; string name;
            Users().GetUserMappingByExternalID("EXT9", CompanyId, out guid, out id, out name);
            Assert.Equal(new object[] { person.GUID, person.Id, "jdoe1" }, new object[] { guid, id, name });
        }

        [Fact]
        public void DeletedUserIsListedAsInactive()
        {
            NewProfile("nurse");
            NewProfile("aide");

            Users().DeleteUser("aide");

            Assert.Equal(new[] { "aide" }, Users().GetUsersByStatus(UserStatus.Inactive));
            Assert.Equal(new[] { "admin", "nurse" }, Users().GetUsersByStatus(UserStatus.Active));
        }

        [Fact]
        public void UserLookupsFindExistingUsersOnly()
        {
            int id = NewProfile("nurse").WhoAmI.Id;

            Assert.True(Users().UserExists("nurse"));
            Assert.False(Users().UserExists(""));
            Assert.Equal(CompanyId, Users().GetCompanyIDByUsername("nurse"));
            Assert.Equal("nurse1", Users().GetUniqueUsername("nurse"));
            Assert.Equal("medic", Users().GetUniqueUsername("medic"));
            Assert.False(Users().IsUserExternalIDUnique("X-nurse", CompanyId));
            Assert.True(Users().IsUserExternalIDUnique("X-other", CompanyId));
            Assert.False(Users().HasAssignedPatients("nurse"));
            StandIn.Sql("INSERT INTO UserPatients (UserID, PatientID) VALUES (@p0, 7)", id);
            Assert.True(Users().HasAssignedPatients("nurse"));
            Assert.Equal(0, Users().GetPasswordExpirationDays("nurse"));
        }

        [Fact]
        public void UsersAreListedByRoleOfficeAndAllWithTheirRoles()
        {
            NewProfile("nurse", EncoreRoleType.Clinician, EncoreRoleType.OfficeAdministrator);
            NewProfile("boss", EncoreRoleType.CompanyAdministrator);

            IList<UserPersonProfile> all = Users().GetAllUsers(UserStatus.All);
            Assert.Equal(new[] { "admin", "nurse", "boss" }, all.Select(u => u.Username));
            Assert.Equal(2, all[1].WhoAmI.Roles.Count);
            Assert.Equal("Main Office", Users().GetUsersByRole(EncoreRoleType.Clinician).Single().WhoAmI.PersonsOffice.Name);
            Assert.Equal(new[] { "boss" }, Users().GetUsersByOfficeAndRole(OfficeId, EncoreRoleType.CompanyAdministrator).Select(u => u.Username));
            Assert.Equal(3, Users().GetUsersByOfficeAndRole(-1, EncoreRoleType.None).Count);
        }

        [Fact]
        public void ClinicianSearchPagesAndSorts()
        {
            NewProfile("zed", EncoreRoleType.Clinician);
            NewProfile("amy", EncoreRoleType.Clinician);
            NewProfile("bob", EncoreRoleType.Clinician);
            int pageCount;

            IList<ClinicianSearchResult> page = Users().GetClinicianSearchResults("", 1, 2, "LastName", "Descending", out pageCount);

            Assert.Equal(2, pageCount);
            Assert.Equal(new[] { "zed", "bob" }, page.Select(r => r.LastName));
        }

        [Fact]
        public void UserSearchesReturnProfiles()
        {
            NewProfile("nurse");

            Assert.Equal("nurse", Users().SearchUsersByFirstName("An").Single().Username);
            Assert.Equal("nurse", Users().SearchUsersByUserName("nur").Single().Username);
            Assert.Equal("nurse", Users().SearchUsersByLastName("nurse").Single().Username);
            Assert.Equal(new[] { "admin", "nurse" }, Users().SearchUsersByShipToNumber("SHIP1").Select(u => u.Username));
            Assert.Equal(new[] { "admin", "nurse" }, Users().SearchUsersByCompany("Acme").Select(u => u.Username));
            Assert.Equal(new[] { "admin", "nurse" }, Users().SearchUsersByOffice("Main").Select(u => u.Username));
            Assert.Empty(Users().SearchUsersByPostalCode("99999"));
        }

        [Fact]
        public void AdminUsersAreFoundForCompanyAndOffice()
        {
            NewProfile("boss", EncoreRoleType.CompanyAdministrator);
            NewProfile("head", EncoreRoleType.OfficeAdministrator);
            NewProfile("nurse", EncoreRoleType.Clinician);

            Assert.Equal("boss", Users().GetCompanyAdminUsersForCompany(CompanyId).Single().Username);
            Assert.Equal("head", Users().GetOfficeAdminUsersForUserName("nurse").Single().Username);
        }

        [Fact]
        public void IdentityByNameAndByIdCarryCompanyAndOffice()
        {
            int id = NewProfile("nurse").WhoAmI.Id;

            EncoreIdentity byName = Users().GetIdentity("nurse");
            EncoreIdentity byId = Users().GetIdentity(id);

            Assert.Equal(id, byName.UserId);
            Assert.Equal(Sha1("Secret1"), byName.Password);
            Assert.Equal(CompanyTypes.HomeCare, byName.CompanyType);
            Assert.Equal(OfficeTypes.HomeCare, byName.OfficeType);
            Assert.Equal(Country.Canada, byName.CompanyCountry);
            Assert.Equal(Country.Canada, byName.OfficeCountry);
            Assert.Equal("nurse", byId.Name);
            Assert.Equal(OfficeId, byId.OfficeId);
            Assert.Null(Users().GetIdentity("nobody"));
        }

        [Fact]
        public void UsersMoveOnlyBetweenOfficesOfTheSameType()
        {
            int id = NewProfile("nurse").WhoAmI.Id;
            int sleepLab = Convert.ToInt32(StandIn.Sql("SELECT OfficeID FROM Office WHERE OfficeTypeID = 3"));

            Assert.True(Users().UpdateUsersOffice(OtherOfficeId, new List<int> { id }));
            Assert.Equal(OtherOfficeId, Users().GetProfile("nurse").WhoAmI.PersonsOffice.Id);
            Assert.False(Users().UpdateUsersOffice(sleepLab, new List<int> { id }));
            Assert.Equal(OtherOfficeId, Users().GetProfile("nurse").WhoAmI.PersonsOffice.Id);
        }

        [Fact]
        public void PreferenceIsStoredAndReadBack()
        {
            int id = NewProfile("nurse").WhoAmI.Id;

            Users().UpdateUserPreference(id, 3, "compact");
            Users().UpdateUserPreference(id, 3, "wide");

            Assert.Equal("wide", Users().GetUserPreferences(id)[3]);
        }

        [Fact]
        public void PatientGroupsAreAssignedInOrder()
        {
            int id = NewProfile("nurse").WhoAmI.Id;
            int a = Convert.ToInt32(StandIn.Sql("INSERT INTO PatientGroup (CompanyID, GroupName, IsActive) VALUES (@p0, 'A', 1); SELECT CAST(SCOPE_IDENTITY() AS INT)", CompanyId));
            int b = Convert.ToInt32(StandIn.Sql("INSERT INTO PatientGroup (CompanyID, GroupName, IsActive) VALUES (@p0, 'B', 0); SELECT CAST(SCOPE_IDENTITY() AS INT)", CompanyId));

            Assert.True(Users().UpdatePatientGroupAssignedToUser(CompanyId, id, new List<int> { b, a }));

            Assert.Equal(new[] { "A", "B" }, Users().GetPatientGroupsByCompany(CompanyId).Select(g => g.Name));
            Assert.False(Users().GetPatientGroupsByCompany(CompanyId)[1].IsActive);
            Assert.Equal(new[] { b, a }, Users().GetPatientGroupsAssignedToUser(CompanyId, id).Select(g => g.ID));
        }

        [Fact]
        public void CreatedClinicianIsInTheEDIExportsClinicianLists()
        {
            UserPersonProfile nurse = NewProfile("nurse", EncoreRoleType.Clinician);
            StandIn.Sql("INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy) VALUES (NEWID(), @p0, 20, 1, GETDATE(), GETDATE(), @p1)",
                CompanyId, nurse.WhoAmI.Id);
            EDIExportDataAccess export = new EDIExportDataAccess { Username = "admin", CompanyID = CompanyId };

            Assert.Equal("nurse", export.GetClinicianMappingList(new List<int> { 20 }, CompanyId, 2, 4).Single().LastName);
            Assert.Equal("nurse", export.GetClinicianForCompany(CompanyId));
        }

        [Fact]
        public void DatabaseFailureIsWrapped()
        {
            UserPersonProfile profile = new UserPersonProfile(null, new Person()) { Password = "x" };

            Assert.IsType<System.Data.SqlClient.SqlException>(Assert.Throws<DataAccessException>(() => Users().CreateUserPerson(profile, 0)).InnerException);
        }
    }
}
