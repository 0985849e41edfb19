/*
 * Exercises CompanyDataAccess against seeded SQL Server rows, and the modem data access resolved
 * through DIContext. The constructor, which xUnit runs before every test, inserts two companies.
 * Company 7 has a contact record, sold-to and ship-to IDs and resupply enabled. Company 8 has a
 * user and an office that reuses contact record 40. The tests read companies one at a time and all
 * together, search them, update them, deactivate and reactivate them, clear trial candidates, read
 * country data and look modems up by filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface.ProductSupport;
using Encore.DAL.SQLServer.ProductSupport;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.RDAS;
using Encore.DI;
using Encore.Exception;
using Xunit;
using Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging;

namespace Encore.DAL.SQLServer.Tests
{
    public class CompanyTests : DatabaseTest
    {
        public CompanyTests()
        {
            // Contact record 40 is shared: company 7 points to it directly and office 81 of
            // company 8 points to it, so a postal-code search can show which of the two links it
            // follows.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, Address1, City, State, PostalCode, WorkPhone) VALUES (40, 7, '1 Main St', 'Boston', 'MA', '02110', '555-0100')");
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName, CompanyTypeID, SoldToCompanyID, ShipToCompanyID, CsrID, CountryID, ContactInformationID, SetupComplete, ResupplyEnabled) VALUES (7, NEWID(), 'Acme Care', 1, 'S7', 'H7', 'csr1', 1, 40, 1, 1)");
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName, CompanyTypeID, CountryID) VALUES (8, NEWID(), 'Beta Labs', 2, 3)");
            StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName) VALUES (80, 8, 'beta.admin')");
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime) VALUES (81, 8, 40, 2, NEWID(), 'Lab', '2026-01-01')");
            // Description and SAPCode carry trailing spaces so the country test can show they come
            // back trimmed, e.g. 'US ' reads as "US".
            StandIn.Sql("UPDATE Country SET Description = 'United States ', SAPCode = 'US ', DateTimeFormat = 0 WHERE NumericCode = 1");
        }

        [Fact]
        public void CompaniesAreReadOneByOneAndAll()
        {
            CompanyDataAccess companies = new CompanyDataAccess { Username = "support" };

            // GetCompany maps the joined contact record into Address and ContactMethods,
            // SetupComplete into AccountWizardCompleted and CountryID into ShippedToCountry.
            Company acme = companies.GetCompany(7);
            List<Company> all = companies.GetAllCompanies().ToList();

            Assert.Equal("Acme Care", acme.Name);
            Assert.Equal(CompanyTypes.HomeCare, acme.Type);
            Assert.Equal("S7", acme.SoldToCompanyId);
            Assert.Equal("Boston", acme.Address.City);
            Assert.Equal("555-0100", acme.ContactMethods.GetValue(ContactMethodTypes.WorkPhone));
            Assert.True(acme.AccountWizardCompleted);
            Assert.Equal(Country.UnitedStates, acme.ShippedToCountry);
            // GetAllCompanies is expected to return both seeded companies ordered by name.
            Assert.Equal(new[] { "Acme Care", "Beta Labs" }, all.Select(c => c.Name));
            // An ID with no row yields null rather than an exception.
            Assert.Null(companies.GetCompany(99));
        }

        [Fact]
        public void CompaniesAreSearchedByNameIdsUserAndPostalCode()
        {
            CompanyDataAccess companies = new CompanyDataAccess();

            // Name search is a partial match that ignores case: "acme" finds "Acme Care".
            Assert.Equal("Acme Care", companies.SearchCompaniesByCompanyName("acme").Single().CompanyName);
            Assert.Equal(7, companies.SearchCompaniesByShipToCompanyID("H7").Single().CompanyID);
            Assert.True(companies.SearchCompaniesBySoldToCompanyID("S7").Single().ResupplyEnabled);
            // User-name search matches part of a user name, here "beta" in 'beta.admin', and
            // returns that user's company.
            Assert.Equal("Beta Labs", companies.SearchCompaniesByUserName("beta").Single().CompanyName);
            // "021" is a prefix of the shared postal code '02110', yet only company 8 comes back,
            // so this search goes through Office rows rather than the company's own contact
            // record.
            Assert.Equal(Country.UnitedKingdom, companies.SearchCompaniesByOfficePostalCode("021").Single().ShippedToCountry);
        }

        [Fact]
        public void CompanyIsUpdatedDeactivatedAndActivated()
        {
            CompanyDataAccess companies = new CompanyDataAccess { Username = "support" };
            // CompanyName2 is set straight in the table, outside the Company object, so the last
            // assertion can show UpdateCompany leaves that column as it was.
            StandIn.Sql("UPDATE Company SET CompanyName2 = 'East' WHERE CompanyID = 7");
            Company acme = companies.GetCompany(7);
            acme.Name = "Acme Home Care";
            acme.ShippedToCountry = Country.UnitedKingdom;

            companies.UpdateCompany(acme);
            companies.DeactivateCompany(7);
            // Read between deactivation and activation, so it shows both the saved update and the
            // deleted flag.
            Company deactivated = companies.GetCompany(7);
            companies.ActivateCompany(7);

            Assert.Equal("Acme Home Care", deactivated.Name);
            Assert.Equal(Country.UnitedKingdom, deactivated.ShippedToCountry);
            Assert.True(deactivated.IsDeleted);
            Assert.False(companies.GetCompany(7).IsDeleted);
            Assert.Equal("East", StandIn.Sql("SELECT CompanyName2 FROM Company WHERE CompanyID = 7"));
        }

        [Fact]
        public void BiLevelTrialCandidatesOfACompanyAreCleared()
        {
            // Patient 2 belongs to company 8 and is the control row that must stay a candidate.
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID) VALUES (1, 7), (2, 8)");
            StandIn.Sql("INSERT INTO PatientBiLevelTrial (PatientID, Candidate) VALUES (1, 1), (2, 1)");

            new CompanyDataAccess().RemoveCompaniesBiLevelTrialCanidates(7);

            Assert.Equal(0L, Convert.ToInt64(StandIn.Sql("SELECT Candidate FROM PatientBiLevelTrial WHERE PatientID = 1")));
            Assert.Equal(1L, Convert.ToInt64(StandIn.Sql("SELECT Candidate FROM PatientBiLevelTrial WHERE PatientID = 2")));
        }

        [Fact]
        public void InstanceCountriesAndTheCompanysDateFormatAreRead()
        {
            CompanyDataAccess companies = new CompanyDataAccess();

            IList<CountryData> countries = companies.GetInstanceCountries();

            // Countries are expected sorted by description, which puts United Kingdom at index 5
            // and United States at index 6.
            Assert.Equal(new[] { "Australia", "Canada", "France", "Germany", "Japan", "United Kingdom", "United States" }, countries.Select(c => c.Description));
            Assert.Equal("US", countries[6].SAPCountryCode);
            Assert.Equal(EncoreInstance.Europe, countries[5].EncoreInstance);
            // The format follows the company's country: company 7 uses country 1, whose
            // DateTimeFormat the constructor sets to 0.
            Assert.Equal(DateTimeFormat.MM_dd_yyyy, companies.GetCountryDateTimeFormatByCompanyID(7));
            Assert.Equal(DateTimeFormat.dd_MM_yyyy, companies.GetCountryDateTimeFormatByCompanyID(8));
        }

        [Fact]
        public void ACountryOutsideTheEnumFailsTheRead()
        {
            // CountryID 999 matches no Country enum member, and the read is expected to surface
            // that as DataAccessException.
            StandIn.Sql("UPDATE Company SET CountryID = 999 WHERE CompanyID = 8");

            Assert.Throws<DataAccessException>(() => new CompanyDataAccess().GetCompany(8));
        }

        [Fact]
        public void ModemsAreFoundByTheChosenFilter()
        {
            StandIn.Sql("INSERT INTO Modem (ModemSerialNumber, EncoreID, DeviceSerialNumber, ICCID, CompanyID, PatientID) VALUES ('M1', 'E1', 'D1', 'SIM1', 7, 5), ('M2', 'E2', 'D2', 'SIM2', 8, NULL)");
            // The modem data access is resolved by name from the DI context and used through its
            // interface.
            IModemDataAccess modems = (IModemDataAccess)DIContext.GetObject("ModemDataAccess");

            Modem bySim = modems.GetModems(ModemSearchFilterType.SIMNumber, "SIM2").Single();

            Assert.Equal("M2", bySim.SerialNumber);
            // CompanyName is filled from the Company row that the modem's CompanyID points to.
            Assert.Equal("Beta Labs", bySim.CompanyName);
            Assert.Equal("D1", modems.GetModems(ModemSearchFilterType.EncoreID, "E1").Single().AssignedAssociatedDevice);
            Assert.Equal(5, modems.GetModems(ModemSearchFilterType.ModemSerialNumber, "M1").Single().PatientID);
            Assert.Equal("SIM2", modems.GetModems(ModemSearchFilterType.DeviceSerialNumber, "D2").Single().ICCID);
            // An empty SIM filter is expected to match every modem, here both seeded rows.
            Assert.Equal(2, modems.GetModems(ModemSearchFilterType.SIMNumber, "").Count);
        }
    }
}
