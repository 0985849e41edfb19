/*
 * Tests ListDataAccess, which turns company data into id-and-text pick lists, full physician and
 * sleep-lab objects, and editable list items. Each test builds a ListDataAccess for nurse in
 * company 1 unless it needs another company. It seeds what it reads with Seed.People and raw SQL,
 * then checks both the text format and the company filter. Physicians() adds a second company's
 * registered and unregistered physicians and authorizes both for company 1.
 */
using System;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class ListTests : DatabaseTest
    {
        private static ListDataAccess Lists()
        {
            return new ListDataAccess { Username = "nurse", CompanyID = 1 };
        }

        private static void Physicians()
        {
            Seed.People();
            // Contact row 3 holds the physicians' own details and row 4 holds the clinic office's.
            // The assertions below show which row each physician reads.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, Address1, City, State, PostalCode, Country, WorkPhone, Fax) VALUES "
                + "(3, 2, '1 Own St', 'Salem', 'OR', '97301', 'USA', '555-0301', '555-0302'), (4, 2, '9 Clinic Rd', 'Bend', 'OR', '97701', NULL, '555-0401', '555-0402')");
            // Office 5 belongs to company 2 and is the registered physician's office. Office 6 is
            // company 1's registered lab, the one the sleep-lab lists return.
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime, Registered) VALUES "
                + "(5, 2, 4, 5, @p0, 'Bend Clinic', @p1, 1), (6, 1, 4, 2, @p2, 'Night Lab', @p1, 1)", Guid.NewGuid(), DateTime.Now, Guid.NewGuid());
            // Person 31 is registered and tied to office 5. Person 32 is unregistered, has no
            // office, and relies on the GroupPractice column instead.
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, ContactInformationID, FirstName, LastName, Title, Registered) VALUES "
                + "(31, @p0, 2, 5, 3, 'Reg', 'Istered', 'MD', 1), (32, @p1, 2, NULL, 3, 'Un', 'Listed', NULL, 0)", Guid.NewGuid(), Guid.NewGuid());
            StandIn.Sql("INSERT INTO Physician (PhysicianID, CompanyID, SpecialtyID, UPIN, GroupPractice, ExternalID) VALUES (31, 2, 1, 'U31', NULL, 'X31'), (32, 2, 1, 'U32', 'Own Practice', NULL)");
            // Both physicians are authorized for company 1, and the nurse's
            // GetAllPhysiciansForCompanyList returns them although they belong to company 2.
            StandIn.Sql("INSERT INTO AuthorizedPhysician (CompanyID, PhysicianID) VALUES (1, 31), (1, 32)");
        }

        [Fact]
        public void PickListsComeBackAsIdAndText()
        {
            Seed.People();
            // Only company 1's two providers are expected. A provider with a plan shows its name,
            // a hyphen and the plan; one without a plan shows its name alone.
            StandIn.Sql("INSERT INTO InsuranceProvider (InsuranceProviderGUID, CompanyID, Name, PlanName) VALUES (@p0, 1, 'Acme', 'Gold'), (@p1, 1, 'Basic', NULL), (@p2, 2, 'Other', NULL)",
                Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            StandIn.Sql("INSERT INTO PatientContactType (CompanyID, Description) VALUES (1, 'Phone')");
            StandIn.Sql("INSERT INTO ContactReason (CompanyID, Description) VALUES (1, 'Follow-up')");
            // Gives person 10, who comes back as Seed.NurseID, the role the clinician list picks
            // up. The next row links that person to patient 20 for GetPatientsByUser.
            StandIn.Sql("INSERT INTO PersonRole VALUES (10, 1)");
            StandIn.Sql("INSERT INTO UserPatients VALUES (10, 20)");
            ListDataAccess lists = Lists();

            Assert.Equal(new[] { "Acme-Gold", "Basic" }, lists.GetInsuranceProviders().Select(i => i.DataValue));
            Assert.Equal("Phone", lists.GetContactTypeList().Single().DataValue);
            Assert.Equal("Follow-up", lists.GetContactReasonList().Single().DataValue);
            Assert.Equal(new[] { "None", "Male", "Female" }, lists.GetGenderList().Select(i => i.DataValue));
            Assert.Equal("Single", lists.GetMaritalStatusList()[1].DataValue);
            GenericListItem clinician = lists.GetClinicians().Single();
            // Clinicians read "Last, First". Patients add a tab and the patient's UUID in
            // parentheses.
            Assert.Equal(new object[] { Seed.NurseID, "Nurse, Nina" }, new object[] { clinician.DataID, clinician.DataValue });
            GenericListItem patient = lists.GetPatientsByUser(Seed.NurseID).Single();
            Assert.Equal(new object[] { Seed.PatientID, "Brown, Pat\t(P-20)" }, new object[] { patient.DataID, patient.DataValue });
        }

        [Fact]
        public void ClinicianWithOneNameIsShownWithoutSeparator()
        {
            Seed.People();
            // With a NULL first name, the clinician's text is the last name alone, with no comma.
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, FirstName, LastName) VALUES (11, @p0, 1, NULL, 'Solo')", Guid.NewGuid());
            StandIn.Sql("INSERT INTO PersonRole VALUES (11, 1)");

            Assert.Equal("Solo", Lists().GetClinicians().Single().DataValue);
        }

        [Fact]
        public void PhysiciansAndSleepLabsComeBackAsFullObjects()
        {
            Physicians();
            ListDataAccess lists = Lists();

            // The list is read twice because each Single picks a different physician out of it.
            Physician registered = lists.GetAllPhysiciansForCompanyList("nurse").Single(p => p.UniquePhysicianId == "U31");
            Physician unregistered = lists.GetAllPhysiciansForCompanyList("nurse").Single(p => p.UniquePhysicianId == "U32");
            Office lab = lists.GetCompleteSleepLabs().Single();
            Physician complete = new ListDataAccess { Username = "doc", CompanyID = 2 }.GetCompletePhysicians().First();

            // The registered physician takes its city from contact row 4 and its group practice
            // name from office 5, not from its own contact row 3. Its parent company is company 2.
            Assert.Equal(new[] { "Bend", "Bend Clinic", "X31", "Sleep Lab" }, new[] { registered.AssociatedPerson.Address.City, registered.GroupPractice.Name, registered.ExternalId, registered.AssociatedPerson.PersonsOffice.ParentCompany.Name });
            // The unregistered physician has no office, so it keeps its own contact row and takes
            // the GroupPractice column as the practice name. The practice's address city comes
            // back as an empty string.
            Assert.Equal(new[] { "Salem", "Own Practice", "" }, new[] { unregistered.AssociatedPerson.Address.City, unregistered.GroupPractice.Name, unregistered.GroupPractice.Address.City });
            Assert.Equal(PhysicianSpecialty.SleepMedicine, registered.PhysicianSpecialtyID);
            // ToBeRegistered follows the office's Registered column.
            Assert.Equal(new object[] { 6, "Night Lab", "Acme DME", true }, new object[] { lab.Id, lab.Name, lab.ParentCompany.Name, lab.ToBeRegistered });
            // The work phone read here is contact row 3's WorkPhone.
            Assert.Equal("555-0301", complete.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));
            Assert.True(complete.IsRegistered);
            Assert.Equal(new[] { "Night Lab" }, lists.GetSleepLabs().Select(l => l.DataValue));
        }

        [Fact]
        public void PhysicianListForACompanyKeepsOnlyThatCompanysPhysicians()
        {
            Physicians();

            // Physicians are listed as "Last, First", with a tab and the title in parentheses only
            // when a title is set.
            Assert.Equal(new[] { "Istered, Reg\t(MD)", "Listed, Un" }, new ListDataAccess { Username = "doc", CompanyID = 2 }.GetPhysicians().Select(p => p.DataValue));
            // Company 1 holds only authorizations and no physicians of its own, so
            // GetPhysicians(1) is empty while company 2 yields both.
            Assert.Empty(Lists().GetPhysicians(1));
            Assert.Equal(2, Lists().GetPhysicians(2).Count);
        }

        [Fact]
        public void EquipmentIsListedByType()
        {
            StandIn.Sql("INSERT INTO Equipment (EquipmentGUID, CompanyID, EquipmentTypeID, Description) VALUES (@p0, 1, 1, 'Nasal Mask'), (@p1, 1, 2, 'Heated Humidifier'), (@p2, 1, 3, 'Filter')",
                Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            ListDataAccess lists = Lists();

            // Each getter returns only the row of its own equipment type, with the description in
            // Second.
            Assert.Equal("Nasal Mask", lists.GetAllMasks(1).Single().Second);
            Assert.Equal("Heated Humidifier", lists.GetAllHumidifiers(1).Single().Second);
            Assert.Equal("Filter", lists.GetAllAccessories(1).Single().Second);
            // Company 2 has no equipment, so its mask list is empty.
            Assert.Empty(lists.GetAllMasks(2));
        }

        [Fact]
        public void ListItemIsWrittenAndReadBackAllOrActive()
        {
            ListDataAccess lists = Lists();

            // Two new items are added. Reads follow SortOrder, so Fax (1) comes before Phone (2).
            lists.SetListItem(new EncoreListItem { DataValue = "Phone", SortOrder = 2, Active = true, ExternalId = "P" }, ListTypes.ContactType);
            lists.SetListItem(new EncoreListItem { DataValue = "Fax", SortOrder = 1, Active = true }, ListTypes.ContactType);
            EncoreListItem fax = lists.GetListItems(ListTypes.ContactType).First();
            fax.Active = false;
            // Writing back the item that was read updates it in place: the list still has two
            // items, and Fax is now inactive.
            lists.SetListItem(fax, ListTypes.ContactType);

            Assert.Equal(new[] { "Fax", "Phone" }, lists.GetListItems(ListTypes.ContactType).Select(i => i.DataValue));
            Assert.False(lists.GetListItems(ListTypes.ContactType).First().Active);
            EncoreListItem active = lists.GetActiveListItems(ListTypes.ContactType).Single();
            Assert.Equal(new object[] { "Phone", "P", true }, new object[] { active.DataValue, active.ExternalId, active.Active });
            // Company 2 sees none of company 1's items.
            Assert.Empty(new ListDataAccess { CompanyID = 2 }.GetListItems(ListTypes.ContactType));
        }

        [Fact]
        public void DeviceTypeItemsTakeTheirTextFromTheEnum()
        {
            StandIn.Sql("INSERT INTO ListItem (ListItemID, CompanyID, ListTypeID, Description) VALUES (2, 1, 1, 'stored text')");

            // The stored text is ignored for device types, and the enum member's name is returned
            // instead.
            Assert.Equal("UndefinedDevice", Lists().GetListItems(ListTypes.DeviceType).Single().DataValue);
        }

        [Fact]
        public void NullListItemIsRejectedBeforeTheDatabase()
        {
            // SetListItem rejects a null item with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Lists().SetListItem(null, ListTypes.ContactType));
        }

        [Fact]
        public void ReminderGroupsOfACompany()
        {
            StandIn.Sql("INSERT INTO ReminderGroup (CompanyID, ReminderGroupName, ApplyToNewPatients) VALUES (1, 'New setups', 1), (2, 'Other', 0)");

            // Only company 1's group is returned. Its id is 1 as the first row inserted, and
            // ApplyToNewPatients reads back as AutoCreate.
            var group = Lists().GetReminderGroupsByCompany(1).Single();

            Assert.Equal(new object[] { 1, "New setups", true }, new object[] { group.ID, group.Title, group.AutoCreate });
        }
    }
}
