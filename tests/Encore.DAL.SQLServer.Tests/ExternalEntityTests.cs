/*
 * Exercises the data access for relations with other companies. It covers authorizations that let
 * a partner company reach one of this company's offices, searches over those authorizations,
 * registered physician and sleep-lab mappings, and lookups of outside companies, offices and
 * physicians. The constructor seeds three companies, each with a contact row and one office, plus
 * user hc.admin in company 7. ExternalEntityDataAccess is built with only that username and a
 * culture code, and the mapping assertions show the stored company id is 7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class ExternalEntityTests : DatabaseTest
    {
        private static readonly Guid PartnerGuid = Guid.NewGuid();

        public ExternalEntityTests()
        {
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, City, State, PostalCode, WorkPhone, Fax) VALUES (1, 7, 'Boston', 'MA', '02110', '555-0100', '555-0199'), (2, 8, 'Salem', 'OR', '97301', '555-0200', NULL), (3, 9, 'Bend', 'OR', '97701', NULL, NULL)");
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName, CompanyTypeID, ContactInformationID, SetupComplete) VALUES (7, NEWID(), 'Home Care Co', 1, 1, 1)");
            // The partner's GUID is inserted as text so the tests can refer to company 8 through
            // PartnerGuid.
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName, CompanyTypeID, ContactInformationID, SetupComplete) VALUES (8, @p0, 'Salem Sleep', 2, 2, 1)", (object)PartnerGuid.ToString());
            // Company 9 is left without SetupComplete, yet it still shows up in the authorization
            // and office searches below.
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName, CompanyTypeID, ContactInformationID) VALUES (9, NEWID(), 'Bend Clinic', 3, 3)");
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime) VALUES (70, 7, 1, 3, NEWID(), 'Home Office', '2026-01-01'), (80, 8, 2, 2, NEWID(), 'Salem Lab', '2026-01-01'), (90, 9, 3, 2, NEWID(), 'Bend Lab', '2026-01-01')");
            StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName) VALUES (71, 7, 'hc.admin')");
        }

        private static ExternalEntityDataAccess External()
        {
            return new ExternalEntityDataAccess { Username = "hc.admin", CultureCode = 1033 };
        }

        [Fact]
        public void AuthorizationIsGrantedChangedListedAndWithdrawn()
        {
            ExternalEntityDataAccess external = External();
            // Office 70's GUID was generated by NEWID, so it is read back through OfficeDataAccess
            // before the calls that key on GUIDs.
            Guid officeGuid = new OfficeDataAccess { CompanyID = 7 }.GetOfficeGuidById(70);

            // Insertion takes company and office ids, while update and delete take the partner and
            // office GUIDs, so both forms of key must lead to the same row.
            external.InsertCompanyAuthorization(8, 70, (int)AccessLevelTypes.Business);
            external.UpdateAuthorizationAccessLevel(PartnerGuid, officeGuid, (int)AccessLevelTypes.Clinical);
            // The result is captured before the delete. An empty search text lists every active
            // authorization, and there is exactly one here.
            AuthorizationSearchResult listed = external.SearchActiveAuthorizations(string.Empty);
            external.DeleteCompanyAuthorization(PartnerGuid, officeGuid);

            AuthorizationSearchResultItem item = listed.Items.Single();
            Assert.Equal(1, listed.RecordCount);
            Assert.Equal("Salem Sleep", item.CompanyName);
            Assert.Equal(PartnerGuid, item.CompanyGuid);
            Assert.Equal(AccessLevelTypes.Clinical, item.AccessLevel);
            Assert.Equal(officeGuid, item.OfficeGuid);
            // A second search after DeleteCompanyAuthorization finds nothing, so the deleted
            // authorization has left the active set.
            Assert.Equal(0, external.SearchActiveAuthorizations(string.Empty).RecordCount);
        }

        [Fact]
        public void AuthorizationSearchPagesAndNamesWhatMatched()
        {
            ExternalEntityDataAccess external = External();
            external.InsertCompanyAuthorization(8, 70, 1);
            external.InsertCompanyAuthorization(9, 70, 2);

            // Filters on office 70 and the state text, sorts by company name descending, and asks
            // for page 1 with size 1. Both partners match, so RecordCount is 2, and descending
            // order puts company 8 on the first page.
            AuthorizationSearchResult byState = external.SearchActiveAuthorizations(70, "OR", "CompanyName", SortDirection.Descending, 1, 1);
            // The text occurs in both company 9's name and its city, so the single item reports
            // both categories, name first.
            AuthorizationSearchResult byName = external.SearchActiveAuthorizations("Bend");

            Assert.Equal(2, byState.RecordCount);
            Assert.Equal("Salem Sleep", byState.Items.Single().CompanyName);
            Assert.Equal(new[] { CompanySearchCategory.State }, byState.Items.Single().SearchCategories.ToArray());
            Assert.Equal(new[] { CompanySearchCategory.CompanyName, CompanySearchCategory.City }, byName.Items.Single().SearchCategories.ToArray());
        }

        [Fact]
        public void RegisteredPhysicianAndSleepLabMappingsAreAddedAndRemoved()
        {
            ExternalEntityDataAccess external = External();

            external.InsertRegisteredPhysicianMapping(500);
            external.InsertRegisteredSleepLabMapping(80);
            external.DeleteRegisteredPhysicianMapping(500);

            Assert.Equal(0, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM RegisteredPhysicianMapping")));
            // The mapping row carries CompanyID 7 even though the access object was given no
            // company, which ties it to the company of the hc.admin user.
            Assert.Equal(80, Convert.ToInt32(StandIn.Sql("SELECT SleepLabID FROM RegisteredSleepLabMapping WHERE CompanyID = 7")));
            external.DeleteRegisteredSleepLabMapping(80);
            Assert.Equal(0, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM RegisteredSleepLabMapping")));
        }

        [Fact]
        public void ExternalCompaniesOfficesAndPhysiciansAreLookedUp()
        {
            // Person 81 is registered and 82 is not; only 81 is expected from
            // GetExternalRegisteredPhysicians.
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, ContactInformationID, FirstName, LastName, Title, Registered) VALUES (81, NEWID(), 8, 2, 'Sam', 'Sleep', 'Dr.', 1), (82, NEWID(), 8, 2, 'Un', 'Registered', NULL, 0)");
            StandIn.Sql("INSERT INTO Physician (PhysicianID, CompanyID, UPIN) VALUES (81, 8, 'U81'), (82, 8, 'U82')");
            ExternalEntityDataAccess external = External();

            IList<CompanySearchResult> companies = external.GetExternalCompanies("Salem");
            List<Office> labs = external.GetExternalOfficesByFilter(OfficeTypes.SleepLab, OfficeSearchType.State, "OR");
            IList<Physician> physicians = external.GetExternalRegisteredPhysicians(8);

            CompanySearchResult salem = companies.Single();
            Assert.Equal(PartnerGuid, salem.Company.Guid);
            // The categories are sorted before comparing, so the check doesn't depend on the order
            // they come back in.
            Assert.Equal(new[] { CompanySearchCategory.CompanyName, CompanySearchCategory.City }, salem.SearchCategories.OrderBy(c => c).ToArray());
            Assert.Equal(8, external.GetExternalCompanyIdByGuid(PartnerGuid));
            Assert.Equal(new[] { "Bend Lab", "Salem Lab" }, labs.Select(o => o.Name));
            // The second office returned is office 80, and its ParentCompany is filled with
            // company 8's name.
            Assert.Equal("Salem Sleep", labs[1].ParentCompany.Name);
            Assert.Equal("U81", physicians.Single().UniquePhysicianId);
        }
    }
}
