/*
 * Integration tests that run person and physician data access against a seeded database and read
 * back what was stored. They cover reading a person by id or GUID, creating and updating a
 * physician account from a user profile, and authorizing, searching and listing physicians. They
 * also cover an invitation from being sent to being confirmed. Every physician comes from
 * NewPhysician, which saves a complete person and physician role through the user data access
 * before the test checks anything.
 */
using System;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PersonAndPhysicianTests : DatabaseTest
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so the user seed runs again
        /// before every test.
        /// </summary>
        public PersonAndPhysicianTests()
        {
            UserTests.Seed();
        }

        /// <summary>
        /// Builds a person with an address, a work phone and an email, and gives it a physician
        /// role with a group practice. It creates the account and returns the same profile object,
        /// so callers can reuse its username and edit it for an update.
        /// </summary>
        private static UserPersonProfile NewPhysician(string username)
        {
            Person person = new Person("Greg", "House") { Title = "Dr." };
            person.Address.City = "Princeton";
            person.Address.PostalCode = "08540";
            person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.WorkPhone, "555-0100"));
            person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, "house@pp.test"));
            Physician physician = new Physician(person) { UniquePhysicianId = "U123", HospitalAffiliation = "PPTH" };
            physician.GroupPractice.Name = "Diagnostics";
            person.Add(physician);
            UserPersonProfile profile = new UserPersonProfile(username, person) { Password = "Pw1" };
            // Asserting inside the helper makes a failed creation stop the test here rather than
            // at a later lookup that would return nothing.
            Assert.True(UserTests.Users().CreatePhysicianFromProfile(profile));
            return profile;
        }

        [Fact]
        public void PersonIsReadByIdAndFoundByGuid()
        {
            int id = UserTests.NewProfile("nurse").WhoAmI.Id;
            Guid guid = UserTests.Users().GetProfile("nurse").WhoAmI.GUID;
            PersonDataAccess persons = new PersonDataAccess();

            // The expected last name, company and email below come from what NewProfile stored for
            // the "nurse" profile.
            PersonData person = persons.GetPersonData(id);

            Assert.Equal("nurse", person.LastName);
            Assert.Equal(UserTests.CompanyId, person.CompanyId);
            Assert.Equal("nurse@acme.test", person.ContactInfo.Email);
            Assert.Equal(guid, person.GUID);
            Assert.Equal(id, persons.GetPersonIDByGuid(guid));
            // Misses behave differently for each lookup: an unknown GUID yields 0, while the
            // unknown id 999 yields null.
            Assert.Equal(0, persons.GetPersonIDByGuid(Guid.NewGuid()));
            Assert.Null(persons.GetPersonData(999));
        }

        [Fact]
        public void PhysicianAccountIsCreatedOnceAndReadBack()
        {
            int id = UserTests.Users().GetClinicianIDByUser(NewPhysician("house").Username);

            Physician read = UserTests.Users().GetPhysician(id);

            Assert.Equal("U123", read.UniquePhysicianId);
            Assert.Equal("Diagnostics", read.GroupPractice.Name);
            Assert.Equal("555-0100", read.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));
            Assert.True(read.IsRegistered);
            // A second create under the reused username "house" must return false, even though the
            // person is empty.
            Assert.False(UserTests.Users().CreatePhysicianFromProfile(new UserPersonProfile("house", new Person()) { Password = "x" }));
        }

        [Fact]
        public void PhysicianProfileIsUpdated()
        {
            UserPersonProfile profile = NewPhysician("house");
            // The clinician id goes onto the profile before the update, and GetPhysician later
            // reads the physician by this same id.
            profile.WhoAmI.Id = UserTests.Users().GetClinicianIDByUser("house");
            profile.Username = "ghouse";
            profile.WhoAmI.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, "555-0199"));
            ((Physician)profile.WhoAmI.GetPersonRole(EncoreRoleType.Physician)).UniquePhysicianId = "U999";

            Assert.True(UserTests.Users().UpdatePhysicianFromProfile("house", profile));

            Physician read = UserTests.Users().GetPhysician(profile.WhoAmI.Id);
            Assert.Equal("U999", read.UniquePhysicianId);
            Assert.Equal("555-0199", read.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));
            Assert.Equal(EncoreRoleType.Physician, UserTests.Users().GetProfile("ghouse").WhoAmI.Roles.Single().RoleType);
        }

        [Fact]
        public void PhysiciansAreFoundAuthorizedAndListed()
        {
            UserTests.NewProfile("nurse");
            int id = UserTests.Users().GetClinicianIDByUser(NewPhysician("house").Username);
            // A direct SQL query reads the company the physician was saved under, so GetPhysicians
            // can be asked for that practice.
            int practice = Convert.ToInt32(StandIn.Sql("SELECT CompanyID FROM Physician WHERE PhysicianID = @p0", id));
            UserDataAccess users = UserTests.Users();

            // Authorizing with true and then false takes the nurse's authorized list from one
            // physician to empty.
            users.AuthorizePhysician("nurse", id, true);
            Assert.Equal("House", users.GetAuthorizedPhysicians("nurse").Single().AssociatedPerson.LastName);
            users.AuthorizePhysician("nurse", id, false);
            Assert.Empty(users.GetAuthorizedPhysicians("nurse"));

            // The prefix "Hou" matches the last name, and the group practice name comes back as
            // the found physician's ParentCompany name.
            Physician found = users.GetPhysiciansByFilter(PhysicianSearchType.LastName, "Hou").Single();
            Assert.Equal("Diagnostics", found.GroupPractice.ParentCompany.Name);
            Assert.Equal("U123", users.GetPhysicians(practice).Single().UniquePhysicianId);
        }

        [Fact]
        public void PhysicianInvitationIsSentReadAndConfirmed()
        {
            int inviter = UserTests.NewProfile("nurse").WhoAmI.Id;
            UserDataAccess users = new UserDataAccess { Username = "nurse" };
            PhysicianInvitation invitation = new PhysicianInvitation(0, 0, "doc@pp.test") { EmailText = "Join us" };

            users.InsertPhysicianInvitation(invitation);
            PhysicianInvitation read = users.GetPhysicianInvitation(invitation.InvitationGuid);
            users.ConfirmPhysicianInvitation(invitation);

            Assert.Equal(new object[] { inviter, UserTests.CompanyId, "doc@pp.test", "Join us", false }, new object[] { read.InviterUserId, read.CompanyId, read.PhysicianEmail, read.EmailText, read.Deleted });
            Assert.True(users.GetPhysicianInvitation(invitation.InvitationGuid).Deleted);
            Assert.Null(users.GetPhysicianInvitation(Guid.NewGuid()));
        }
    }
}
