/*
 * Tests company and referral account administration through RIAdminDataAccess. It covers creating
 * company and admin accounts keyed by sold-to and ship-to codes, switching companies on and off,
 * recording agreements per user and company, and keeping referral creation results under a pass
 * phrase. Tests that create an office subscribe Record to the static FrameworkEventPublisher
 * around that one call and unsubscribe in finally. The captured OfficeCreatedEvent list therefore
 * belongs to that call, and its GUIDs are checked against stored rows read with StandIn.Sql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DataContainers.SR;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class RIAdminTests : DatabaseTest
    {
        /// <summary>
        /// Holds the events captured while Record is subscribed. A new list is made for each test
        /// instance.
        /// </summary>
        private readonly List<OfficeCreatedEvent> _events = new List<OfficeCreatedEvent>();

        private void Record(object frameworkEvent)
        {
            // The cast expects only OfficeCreatedEvent while Record is subscribed; any other event
            // type would throw here.
            _events.Add((OfficeCreatedEvent)frameworkEvent);
        }

        private static Guid GuidOf(string sql, int id)
        {
            // The queries cast the GUID column to NVARCHAR(36), so the result is a string that the
            // Guid constructor can parse.
            return new Guid((string)StandIn.Sql(sql, id));
        }

        [Fact]
        public void CompanyAccountIsCreatedOnceAndAnnounced()
        {
            int companyID;
            FrameworkEventPublisher.Subscribe(Record);
            try
            {
                // Returns true and the new company ID when the sold-to and ship-to pair is not yet
                // in use.
                Assert.True(new RIAdminDataAccess().CreateCompanyAccount("SOLD1", "SHIP1", "Acme", "csr", "US", "boss", "Pw1", out companyID));
            }
            finally
            {
                // Unsubscribing in finally keeps Record from receiving events published by later
                // code, even if the create throws.
                FrameworkEventPublisher.Unsubscribe(Record);
            }

            // The first captured event carries the GUIDs of the new company and of the office
            // created with it.
            Assert.Equal(GuidOf("SELECT CAST(CompanyGUID AS NVARCHAR(36)) FROM Company WHERE CompanyID = @p0", companyID), _events[0].CompanyGuid);
            Assert.Equal(GuidOf("SELECT CAST(OfficeGUID AS NVARCHAR(36)) FROM Office WHERE CompanyID = @p0", companyID), _events[0].OfficeGuid);
            Assert.Equal(UserTests.Sha1("Pw1"), new UserDataAccess().GetPasswordHash("boss"));
            // The country code passed in is stored as the company's ship-to country.
            Assert.Equal(Country.UnitedStates, new ProductSupport.CompanyDataAccess().GetCompany(companyID).ShippedToCountry);
            // A second create with the same sold-to and ship-to pair returns false.
            Assert.False(new RIAdminDataAccess().CreateCompanyAccount("SOLD1", "SHIP1", "Acme", "csr", "US", "boss2", "Pw1", out companyID));
            // An extra admin can be added to an existing company, but not to an unknown sold-to
            // and ship-to pair.
            Assert.True(new RIAdminDataAccess().CreateCompanyAdminAccount("SOLD1", "SHIP1", "csr", "boss2", "Pw2"));
            Assert.False(new RIAdminDataAccess().CreateCompanyAdminAccount("NONE", "NONE", "csr", "boss3", "Pw2"));
        }

        [Fact]
        public void CompanyIsFoundDeactivatedAndReactivated()
        {
            int companyID;
            RIAdminDataAccess admin = new RIAdminDataAccess();
            admin.CreateCompanyAccount("SOLD1", "SHIP1", "Acme", "csr", "US", "boss", "Pw1", out companyID);

            // CompanyExists gives -1 for an unknown pair, 0 for an inactive company and 1 for an
            // active one.
            Assert.Equal(-1, admin.CompanyExists("SOLD9", "SHIP9"));
            Assert.True(admin.NamedCompanyExists("Acme"));
            Assert.False(admin.NamedCompanyExists("Other"));
            Assert.True(admin.ActivateCompanyAccount("SOLD1", "SHIP1", "csr", false));
            Assert.Equal(0, admin.CompanyExists("SOLD1", "SHIP1"));
            Assert.False(admin.CompanyActive(companyID));
            admin.ActivateCompanyAccount("SOLD1", "SHIP1", "csr", true);
            Assert.True(admin.CompanyActive(companyID));
            Assert.Equal(1, admin.CompanyExists("SOLD1", "SHIP1"));
        }

        [Fact]
        public void AgreementsAreRecordedPerUserAndCompany()
        {
            int companyID;
            RIAdminDataAccess admin = new RIAdminDataAccess { Username = "boss" };
            admin.CreateCompanyAccount("SOLD1", "SHIP1", "Acme", "csr", "US", "boss", "Pw1", out companyID);
            admin.CreateCompanyAdminAccount("SOLD1", "SHIP1", "csr", "boss2", "Pw2");

            Assert.False(admin.IsServiceAgreementRecorded("boss"));
            // This overload records the agreement for the access object's Username, boss.
            admin.InsertAgreement(DateTime.Now, "sig", LicenseType.ServiceAgreement, "terms");
            admin.InsertAgreement("boss2", DateTime.Now, "sig", LicenseType.BusinessAgreement, "terms");
            admin.InsertResupplyAgreement(DateTime.Now, "sig", LicenseType.ResupplyAgreement, new SRLicenseAgreedUser { AuthorizerName = "Ann", AuthorizerEmail = "a@x" }, "resupply");

            Assert.True(admin.IsServiceAgreementRecorded("boss"));
            // The service agreement is tracked per user, so boss2 lacks it. The business agreement
            // recorded under boss2 is reported for boss, who belongs to the same company.
            Assert.False(admin.IsServiceAgreementRecorded("boss2"));
            Assert.True(admin.IsBusinessAgreementRecorded("boss"));
            Assert.Equal("Ann", StandIn.Sql("SELECT AuthorizerName FROM Agreement WHERE AgreementTypeID = 3"));
        }

        [Fact]
        public void ReferralAccountIsCreatedWithItsOffice()
        {
            Company company = new Company { Name = "Referral Co", Type = CompanyTypes.Referral, Csr = "csr" };
            Office office = new Office(OfficeTypes.Clinic, "Referral Office");
            office.Address.City = "Ottawa";
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Phone, "555-0111"));
            company.Offices.Add(office);
            RIAdminDataAccess admin = new RIAdminDataAccess { Username = "ri" };
            // R and R are still free here, so the codes are kept as given.
            admin.GetUniqueSoldToShipTo(company, "R", "R");
            UserPersonProfile nurse = new UserPersonProfile("rnurse", new Person("Ann", "Lee")) { Password = "Secret1" };
            nurse.WhoAmI.Add(EncorePersonRole.Factory(EncoreRoleType.Clinician, nurse.WhoAmI));
            int companyID;
            FrameworkEventPublisher.Subscribe(Record);
            try
            {
                admin.CreateReferralAccount(company, new List<UserPersonProfile> { nurse }, "radmin", "Pw1", 1033, out companyID);
            }
            finally
            {
                FrameworkEventPublisher.Unsubscribe(Record);
            }

            Assert.Equal(new[] { "R", "R" }, new[] { company.SoldToCompanyId, company.ShipToCompanyId });
            // R is now taken, so asking again yields a new sold-to code, R1.
            admin.GetUniqueSoldToShipTo(company, "R", "R");
            Assert.Equal("R1", company.SoldToCompanyId);
            UserPersonProfile read = new UserDataAccess().GetProfile("radmin");
            Assert.Equal("Referral Office", read.WhoAmI.PersonsOffice.Name);
            Assert.Equal(companyID, read.WhoAmI.PersonsOffice.ParentCompany.Id);
            // The admin person created for the referral account gets the last name "admin".
            Assert.Equal("admin", read.WhoAmI.LastName);
            Assert.Equal(new[] { EncoreRoleType.Clinician }, new UserDataAccess().GetUserRoles("rnurse").ToArray());
            // The office's phone contact method is stored as the WorkPhone of the office's contact
            // information.
            Assert.Equal("555-0111", StandIn.Sql("SELECT WorkPhone FROM ContactInformation c JOIN Office o ON o.ContactInformationID = c.ContactInformationID WHERE o.CompanyID = @p0", companyID));
            // Creating the referral account publishes exactly one office-created event.
            Assert.Single(_events);
        }

        [Fact]
        public void ReferralCreationResultIsKeptUnderItsPassPhrase()
        {
            RIAdminDataAccess admin = new RIAdminDataAccess();

            admin.InsertReferralAccountCreationResult("open sesame", "radmin", "created");
            // The highest CreationID is the row just inserted.
            int id = Convert.ToInt32(StandIn.Sql("SELECT MAX(CreationID) FROM ReferralAccountCreationResult"));

            Assert.Equal("created", admin.GetReferralAccountCreationResult(id, "open sesame"));
            // A wrong pass phrase gives the empty string instead of the stored text.
            Assert.Equal("", admin.GetReferralAccountCreationResult(id, "wrong"));
        }
    }
}
