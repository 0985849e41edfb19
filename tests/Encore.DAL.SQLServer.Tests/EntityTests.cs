/*
 * Checks the EDI entity data access, which fills caller-supplied lists of patients, offices, sleep
 * labs, clinicians, assistants, users, physicians, equipment and insurers for a company. The
 * constructor seeds company 7 with two offices, one of them deleted, plus people, patients, users,
 * roles, a physician, equipment and an insurer. Each test reads that data back through
 * EntityDataAccess objects. List methods take the company, optionally a set of office GUIDs, the
 * list to fill and a serialization version, and the tests show they append to the list rather than
 * replace it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.SQLServer.Entity;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.Types.BusinessUnits;
using Encore.EDI.DataContainers.Types.Insurance;
using Encore.EDI.DataContainers.Types.People;
using Encore.EDI.DataContainers.Types.Prescription;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class EntityTests : DatabaseTest
    {
        /// <summary>
        /// Created once per test run. Main's GUID is inserted as upper-case text and Lab's as
        /// lower-case, yet the lookup filtered on MainGuid still finds Main's rows.
        /// </summary>
        private static readonly Guid MainGuid = Guid.NewGuid();
        private static readonly Guid LabGuid = Guid.NewGuid();

        public EntityTests()
        {
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime, ExternalID) VALUES (1, 7, 0, 3, @p0, 'Main', '2026-01-01', 'X-MAIN')", (object)MainGuid.ToString().ToUpper());
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime, Deleted) VALUES (2, 7, 0, 2, @p0, 'Lab', '2026-01-01', 1)", (object)LabGuid.ToString());
            // Persons 10 and 11 become patients in offices 1 and 2, persons 20 and 21 become users
            // with different roles, and person 30 is a physician with no office. These ids are
            // reused as keys in the inserts below.
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, FirstName, LastName, Title) VALUES (10, NEWID(), 7, 1, 'Pat', 'One', NULL), (11, NEWID(), 7, 2, 'Pat', 'Two', NULL), (20, NEWID(), 7, 1, 'Cli', 'Nician', 'RT'), (21, NEWID(), 7, 2, 'Assi', 'Stant', NULL), (30, NEWID(), 7, NULL, 'Doc', 'Tor', 'MD')");
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, PatientUUID) VALUES (10, 7, 'P-10'), (11, 7, 'P-11')");
            StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName, ExternalID) VALUES (20, 7, 'clin', 'X-CLIN'), (21, 7, 'assist', NULL)");
            // These role rows are what separate persons 20 and 21: the assertions expect 20 in the
            // clinician list and 21 in the clinical-assistant list.
            StandIn.Sql("INSERT INTO PersonRole (PersonID, RoleID) VALUES (20, 1), (21, 8)");
            StandIn.Sql("INSERT INTO Physician (PhysicianID, CompanyID, ExternalID) VALUES (30, 7, 'X-DOC')");
            StandIn.Sql("INSERT INTO Equipment (EquipmentGUID, CompanyID, EquipmentTypeID, Description, ExternalID) VALUES (NEWID(), 7, 4, 'Mask', 'X-EQ')");
            StandIn.Sql("INSERT INTO InsuranceProvider (InsuranceProviderGUID, CompanyID, Name, PlanName) VALUES (NEWID(), 7, 'Care Ins', 'Gold')");
        }

        /// <summary>
        /// Only Username is set; the company id is passed to each list call instead.
        /// </summary>
        private static EntityDataAccess Entities()
        {
            return new EntityDataAccess { Username = "edi" };
        }

        [Fact]
        public void PatientsAndCliniciansAreListedForTheGivenOffices()
        {
            List<PatientListItem> patients = new List<PatientListItem>();
            List<ClinicianListItem> clinicians = new List<ClinicianListItem>();

            // Only patient 10 sits in office 1, so filtering on Main leaves a single item, stamped
            // with the requested serialization version.
            Entities().GetPatientList(7, new List<Guid> { MainGuid }, patients, EncoreListItemSerializationVersion.Version2);
            // Both offices are given, yet only user 20 comes back, so the role decides membership
            // rather than the office filter.
            Entities().GetClinicianList(7, new List<Guid> { MainGuid, LabGuid }, clinicians, EncoreListItemSerializationVersion.Version1);

            PatientListItem patient = patients.Single();
            Assert.Equal("P-10", patient.FacilityPatientId);
            Assert.Equal(MainGuid, patient.OfficeGuid);
            Assert.Equal(EncoreListItemSerializationVersion.Version2, patient.SerializationVersion);
            Assert.Equal("X-CLIN", clinicians.Single().ExternalID);
        }

        [Fact]
        public void CompanyWideListsAreAppendedToTheCallersLists()
        {
            // Starts with one blank item to show the call appends: the two seeded patients plus
            // this one make the three counted below.
            List<PatientListItem> patients = new List<PatientListItem> { new PatientListItem() };
            List<OfficeListItem> offices = new List<OfficeListItem>();
            List<SleepLabListItem2> labs = new List<SleepLabListItem2>();
            List<ClinicianListItem> clinicians = new List<ClinicianListItem>();
            List<ClinicalAssistantListItem> assistants = new List<ClinicalAssistantListItem>();
            List<UserListItem> users = new List<UserListItem>();
            List<PhysicianListItem2> physicians = new List<PhysicianListItem2>();
            List<EquipmentListItem2> equipment = new List<EquipmentListItem2>();
            List<InsuranceProviderListItem> insurers = new List<InsuranceProviderListItem>();

            EntityDataAccess entities = Entities();
            entities.GetPatientList(7, patients, EncoreListItemSerializationVersion.Version1);
            entities.GetOfficeList(7, offices, EncoreListItemSerializationVersion.Version1);
            entities.GetSleepLabList(7, labs, EncoreListItemSerializationVersion.Version1);
            entities.GetClinicianList(7, clinicians, EncoreListItemSerializationVersion.Version1);
            entities.GetClinicalAssistantList(7, assistants, EncoreListItemSerializationVersion.Version1);
            entities.GetUserList(7, users, EncoreListItemSerializationVersion.Version1);
            entities.GetPhysicianList(7, physicians, EncoreListItemSerializationVersion.Version1);
            entities.GetEquipmentList(7, equipment, EncoreListItemSerializationVersion.Version1);
            entities.GetInsuranceProviderList(7, insurers);

            Assert.Equal(3, patients.Count);
            // The deleted Lab office is still listed, and its missing ExternalID reads back as an
            // empty string rather than null.
            Assert.Equal(new[] { "", "X-MAIN" }, offices.Select(o => o.ExternalID).ToArray());
            Assert.True(offices[0].Deleted && !offices[1].Deleted);
            // No sleep labs are expected, even though the Lab office exists in its deleted state.
            Assert.Empty(labs);
            Assert.Equal("RT", clinicians.Single().Title);
            Assert.Equal("Stant", assistants.Single().LastName);
            Assert.Equal(2, users.Count);
            Assert.Equal("X-DOC", physicians.Single().CompanyPhysicianExternalID);
            Assert.Equal("Mask", equipment.Single().Description);
            // The insurer's name and plan name come back joined by a hyphen with a space on each
            // side.
            Assert.Equal("Care Ins - Gold", insurers.Single().Name);
        }
    }
}
