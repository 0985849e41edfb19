using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.People;
using Encore.DataContainers.UserFields;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class AppConfigTests : DatabaseTest, IDisposable
    {
        private static readonly Guid CompanyGuid = new Guid("1c2d3e4f-5a6b-4c7d-8e9f-0a1b2c3d4e01");
        private static readonly Guid OfficeGuid = new Guid("2d3e4f5a-6b7c-4d8e-9fa0-1b2c3d4e5f02");
        private readonly List<object> _published = new List<object>();
        private readonly Action<object> _handler;

        public AppConfigTests()
        {
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName) VALUES (1, @p0, 'Acme DME')", CompanyGuid);
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID) VALUES (1, 1)");
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime) VALUES (5, 1, 1, 2, @p0, 'Home Care', @p1)",
                OfficeGuid, DateTime.Now);
            StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName) VALUES (10, 1, 'admin')");
            _handler = e => _published.Add(e);
            FrameworkEventPublisher.Subscribe(_handler);
        }

        public void Dispose()
        {
            FrameworkEventPublisher.Unsubscribe(_handler);
        }

        private static AppConfigDataAccess AppConfig()
        {
            return new AppConfigDataAccess { Username = "admin", CompanyID = 1 };
        }

        [Fact]
        public void EntitySettingsAreSavedReadWithTheCompanyValuesAndResetWithAnnouncements()
        {
            AppConfigDataAccess config = AppConfig();
            SettingDefinition[] pcm = { EntitySettingDefinitions.PCMDisplayName, EntitySettingDefinitions.PCMMessage };

            config.SaveEntitySettings(new EntitySettings
            {
                new EntitySetting(true, "Acme Care", 1, EntitySettingDefinitions.PCMDisplayName, EntityHierarchyLevel.Company),
                new EntitySetting(true, "Call us", 1, EntitySettingDefinitions.PCMMessage, EntityHierarchyLevel.Company),
                new EntitySetting(true, "Front desk", 5, EntitySettingDefinitions.PCMMessage, EntityHierarchyLevel.Office)
            });
            EntitySettings inherited = config.GetEntitySettings(pcm, EntityHierarchyLevel.Office, 5, true);
            EntitySettings own = config.GetEntitySettings(pcm, EntityHierarchyLevel.Office, 5, false);
            config.ResetEntitySettings(new[] { EntitySettingDefinitions.PCMMessage }, EntityHierarchyLevel.Office, 5);

            Assert.Equal(new[] { "Acme Care@Company", "Front desk@Office" },
                inherited.Select(s => s.Value + "@" + s.Level).OrderBy(s => s));
            Assert.Same(EntitySettingDefinitions.PCMMessage, Assert.Single(own).Definition);
            Assert.Equal("Call us", Assert.Single(config.GetEntitySettings(pcm, EntityHierarchyLevel.Office, 5, true), s => s.Definition == EntitySettingDefinitions.PCMMessage).Value);
            Assert.Equal(3, _published.Count);
            Assert.Equal(CompanyGuid, Assert.IsType<CompanyHomeCareProviderInfoChangedEvent>(_published[0]).CompanyGuid);
            Assert.All(_published.Skip(1), e => Assert.Equal(OfficeGuid, Assert.IsType<OfficeHomeCareProviderInfoChangedEvent>(e).OfficeGuid));
        }

        [Fact]
        public void OnlyNewOrChangedSettingsAreSavedAndOnlyHomeCareProviderSettingsAnnounced()
        {
            AppConfigDataAccess config = AppConfig();
            SettingDefinition other = EntitySettingDefinitions.GetDefinitionById(900);
            config.SaveEntitySettings(new EntitySettings { new EntitySetting(true, "x", 1, other, EntityHierarchyLevel.Company) });
            Assert.Empty(_published);

            config.SaveEntitySettings(new EntitySettings { new EntitySetting(true, "Acme", 1, EntitySettingDefinitions.PCMHelpEmail, EntityHierarchyLevel.Company) });
            EntitySettings loaded = config.GetEntitySettings(new[] { EntitySettingDefinitions.PCMHelpEmail }, EntityHierarchyLevel.Company, 1, false);
            config.SaveEntitySettings(loaded);
            Assert.Single(_published);

            loaded[0].Value = "help@acme.test";
            config.SaveEntitySettings(loaded);
            Assert.Equal(2, _published.Count);
            Assert.Equal("help@acme.test", config.GetEntitySettings(new[] { EntitySettingDefinitions.PCMHelpEmail }, EntityHierarchyLevel.Company, 1, false)[0].Value);
        }

        [Fact]
        public void BackupScheduleIsStoredAndReadBack()
        {
            AppConfigDataAccess config = AppConfig();
            config.SetCompanyBackupSettings(new BackupSettingsData { CompanyId = 1, EnableScheduleBackup = true, BackupReoccurance = BackupReoccurance.Daily,
                BackupWeekday = BackupWeekday.Friday, BackupTime = new DateTime(2026, 1, 2, 3, 30, 0) });

            BackupSettingsData read = config.GetCompanyBackupSettings(1);

            Assert.Equal(new object[] { 1, true, BackupReoccurance.Daily, BackupWeekday.Friday, new DateTime(2026, 1, 2, 3, 30, 0), false },
                new object[] { read.CompanyId, read.EnableScheduleBackup, read.BackupReoccurance, read.BackupWeekday, read.BackupTime, read.IsNew });
        }

        [Fact]
        public void BackupTimeBeforeSqlDatesIsStoredAsTheEarliestAndUnknownEnumsFallBack()
        {
            AppConfigDataAccess config = AppConfig();
            config.SetCompanyBackupSettings(new BackupSettingsData { CompanyId = 1, BackupTime = DateTime.MinValue });
            StandIn.Sql("UPDATE CompanyBackupSettings SET BackupReoccurance = 99, BackupWeekday = 42");

            BackupSettingsData read = config.GetCompanyBackupSettings(1);

            Assert.Equal(new DateTime(1753, 1, 1), read.BackupTime);
            Assert.Equal(BackupReoccurance.Weekly, read.BackupReoccurance);
            Assert.Equal(BackupWeekday.Sunday, read.BackupWeekday);
            Assert.Equal(0, config.GetCompanyBackupSettings(2).CompanyId);
        }

        [Fact]
        public void CompanyIsFoundByNameAndGuidAndRenamed()
        {
            AppConfigDataAccess config = AppConfig();
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName) VALUES (3, NEWID(), 'Other')");

            config.SetCompanyName("Acme Homecare", "");

            Assert.Equal(1, config.GetCompanyIdByName("Acme Homecare"));
            Assert.Equal("Acme Homecare", config.GetCompanyName());
            Assert.Equal(CompanyGuid, config.GetCompanyGuidById(1));
            Assert.Equal(Guid.Empty, config.GetCompanyGuidById(99));
            Assert.Equal(3, config.GetLastCompanyId());
        }

        [Fact]
        public void ContactTypesAreAddedReadRenamedFoundAndRemoved()
        {
            AppConfigDataAccess config = AppConfig();
            var type = new ContactTypeData { Description = "Caregiver", ExternalId = "CG", SortOrder = 1 };

            int id = config.AddContactType(type);
            config.SetContactType(new ContactTypeData { ID = id, Description = "Care giver", ExternalId = "CG2" });
            ContactTypeData read = config.GetContactType(id, "admin", 1);
            Guid guid;
            int found = config.GetContactTypeByDescription("Care giver", "admin", 1, out guid);
            int second = config.AddContactType("Neighbour");
            config.RemoveContactType(id);

            Assert.Equal(new object[] { id, "Care giver", "CG2", type.ContactTypeGuid }, new object[] { read.ID, read.Description, read.ExternalId, read.ContactTypeGuid });
            Assert.NotEqual(Guid.Empty, guid);
            Assert.Equal(new[] { id, second }, new[] { found, config.GetContactTypeByDescription("Neighbour") });
            Assert.Equal(0, config.GetContactTypeByDescription("Care giver"));
            Assert.Equal("Care giver", config.GetContactType(id).Description);
            Assert.Equal("Neighbour", new ListDataAccess { Username = "admin", CompanyID = 1 }.GetContactTypeList().Single().DataValue);
        }

        [Fact]
        public void ContactReasonsAreAddedReadRenamedFoundAndRemoved()
        {
            AppConfigDataAccess config = AppConfig();
            var reason = new ContactReasonData { Description = "Mask leak", ExternalId = "ML", SortOrder = 2 };

            int id = config.AddContactReason(reason);
            config.SetContactReason(new ContactReasonData { ID = id, Description = "Mask fit", ExternalId = "MF" });
            ContactReasonData read = config.GetContactReason(id);
            int other = config.AddContactReason("Billing");
            Guid guid;
            int found = config.GetContactReasonByDescription("Mask fit", "admin", 1, out guid);
            config.RemoveContactReason(id);

            Assert.Equal(new object[] { id, "Mask fit", "MF", reason.ContactReasonGuid }, new object[] { read.ID, read.Description, read.ExternalId, read.ContactReasonGuid });
            Assert.Equal(new[] { id, other }, new[] { found, config.GetContactReasonByDescription("Billing") });
            Assert.Equal(reason.ContactReasonGuid, guid);
            Assert.Equal(0, config.GetContactReasonByDescription("Mask fit"));
            Assert.Equal("Billing", new ListDataAccess { Username = "admin", CompanyID = 1 }.GetContactReasonList().Single().DataValue);
        }

        [Fact]
        public void InsuranceProvidersAreAddedReadUpdatedFoundByGuidAndRemoved()
        {
            AppConfigDataAccess config = AppConfig();
            var plan = new InsurancePlan("Blue Shield") { Name = "Gold", MaskReplacementMonths = 6, MaskReplacementRate = "1/90", ContactName = "Ann" };
            plan.Address.City = "Springfield";
            plan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, "555-0100"));

            config.AddInsuranceProvider(plan);
            plan.Name = "Platinum";
            config.SetInsuranceProvider(plan);
            InsurancePlan read = config.GetInsuranceProvider(plan.ProviderId);
            var byGuid = new InsurancePlan { InsurancePlanGuid = plan.InsurancePlanGuid };
            config.GetInsuranceProviderByGuid(1, byGuid);
            config.RemoveInsuranceProvider(plan.ProviderId);

            Assert.Equal(new object[] { "Blue Shield", "Platinum", 6, "1/90", "Ann", "Springfield", "555-0100" },
                new object[] { read.ProviderName, read.Name, read.MaskReplacementMonths, read.MaskReplacementRate, read.ContactName, read.Address.City,
                    read.ContactMethods.GetValue(ContactMethodTypes.Work) });
            Assert.Equal(plan.ProviderId, byGuid.ProviderId);
            Assert.Equal(string.Empty, config.GetInsuranceProvider(plan.ProviderId).ProviderName);
            Assert.Throws<DataAccessException>(() => config.SetInsuranceProvider(new InsurancePlan("None") { ProviderId = 999 }));
        }

        [Fact]
        public void UnregisteredPhysiciansAreAddedReadUpdatedFoundAndRemoved()
        {
            AppConfigDataAccess config = AppConfig();
            var physician = new Physician(new Person("Greg", "House")) { HospitalAffiliation = "PPTH", UniquePhysicianId = "U1",
                PhysicianSpecialtyID = (PhysicianSpecialty)config.GetPhysicianSpecialtyIdByDesc("Pulmonology") };
            physician.GroupPractice.Name = "Diagnostics";
            physician.AssociatedPerson.Address.City = "Princeton";
            physician.AssociatedPerson.Add(physician);

            config.AddUnregisteredPhysician(physician);
            physician.AssociatedPerson.LastName = "House MD";
            physician.UniquePhysicianId = "U2";
            config.UpdateUnregisteredPhysician(physician);
            Physician read = config.GetPhysician(physician.AssociatedPerson.Id);
            var byGuid = new Physician(new Person { GUID = physician.AssociatedPerson.GUID });
            config.GetPhysicianByGuid(1, byGuid);

            Assert.Equal(new object[] { "Greg", "House MD", "Princeton", "Diagnostics", "PPTH", "U2", PhysicianSpecialty.Pulmonology, "Pulmonology", 1, false },
                new object[] { read.AssociatedPerson.FirstName, read.AssociatedPerson.LastName, read.AssociatedPerson.Address.City, read.GroupPractice.Name,
                    read.HospitalAffiliation, read.UniquePhysicianId, read.PhysicianSpecialtyID, read.PhysicianSpecialityDesc, read.GroupPractice.ParentCompany.Id,
                    read.AssociatedPerson.IsRegistered });
            Assert.Equal(physician.AssociatedPerson.Id, byGuid.AssociatedPerson.Id);
            Assert.False(config.UpdateRegisteredPhysicianListInformation(physician));

            config.RemovePhysician(physician.AssociatedPerson.Id);
            Assert.Equal(true, StandIn.Sql("SELECT Deleted FROM Person WHERE PersonID = @p0", physician.AssociatedPerson.Id));
        }

        [Fact]
        public void PatientsMoveToAnotherPhysicianAndSleepLab()
        {
            AppConfigDataAccess config = AppConfig();
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, SleepDrID, PcpID, SleepLabID) VALUES (1, 1, 20, 20, 5), (2, 1, 21, 20, 6)");

            config.TransferPhysicianAssignments(20, 22);
            config.TransferSleepLabAssignments(5, 7);

            Assert.Equal("22,22,7|21,22,6", StandIn.Sql("SELECT GROUP_CONCAT(SleepDrID || ',' || PcpID || ',' || SleepLabID, '|') FROM (SELECT * FROM Patient ORDER BY PatientID)"));
        }

        [Fact]
        public void UnregisteredCliniciansAreAddedUpdatedAndFoundByGuid()
        {
            AppConfigDataAccess config = AppConfig();
            var clinician = new ClinicalUser(new Person("Nina", "Nurse") { GUID = Guid.NewGuid() });

            config.AddUnregisteredClinician(clinician);
            clinician.AssociatedPerson.FirstName = "Nora";
            config.UpdateUnregisteredClinician(clinician);
            var found = new ClinicalUser(new Person { GUID = clinician.AssociatedPerson.GUID });
            config.GetClinicianByGuid(1, found);

            Assert.Equal(new object[] { clinician.AssociatedPerson.Id, "Nora", "Nurse", false },
                new object[] { found.AssociatedPerson.Id, found.AssociatedPerson.FirstName, found.AssociatedPerson.LastName, found.AssociatedPerson.IsRegistered });
            Assert.True(config.CompanyPersonExists(1, clinician.AssociatedPerson.GUID));
            Assert.True(config.PersonExists(clinician.AssociatedPerson.GUID));
        }

        [Fact]
        public void SleepLabsAreAddedReadUpdatedFoundByGuidAndRemoved()
        {
            AppConfigDataAccess config = AppConfig();
            var lab = new Office(OfficeTypes.SleepLab) { Name = "Night Lab", ContactName = "Sam" };
            lab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, "555-0199"));

            int id = config.AddSleepLab(lab);
            lab.Name = "Night Lab 2";
            config.SetSleepLab(lab);
            Office read = config.GetSleepLab(id);
            var byGuid = new Office { OfficeGuid = lab.OfficeGuid };
            config.GetSleepLabByGuid(1, byGuid);
            var office = new Office { OfficeGuid = OfficeGuid };
            config.GetOfficeByGuid(1, office);
            config.RemoveSleepLab(id);

            Assert.Equal(new object[] { "Night Lab 2", "Sam", 1, "555-0199" },
                new object[] { read.Name, read.ContactName, read.ParentCompany.Id, read.ContactMethods.GetValue(ContactMethodTypes.Home) });
            Assert.Equal(new[] { id, 5 }, new[] { byGuid.Id, office.Id });
            Assert.Null(config.GetSleepLab(id).Name);
            Assert.Equal("Night Lab 2", config.GetSleepLabWithDeletedState(id).Name);
            Assert.True(config.OfficeExists(lab.OfficeGuid));
            Assert.True(config.CompanyOfficeExists(1, lab.OfficeGuid));
        }

        [Fact]
        public void SleepLabDependenciesAreCounted()
        {
            StandIn.Sql("INSERT INTO ExternalAuthorization (OfficeID, AuthorizedCompanyID, AccessLevelID) VALUES (5, 2, 1), (5, 3, 1)");
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID) VALUES (10, NEWID(), 1, 5)");
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, SleepLabID) VALUES (1, 2, 5), (2, 1, 5)");

            SleepLabDependancies counts = AppConfig().GetSleepLabDependencyCounts(new SleepLabDependancies { ID = 5, ParentCompanyID = 1 });

            Assert.Equal(new[] { 2, 1, 1 }, new[] { counts.AuthorizationsCount, counts.UsersCount, counts.ExternalPatientsCount });
        }

        [Fact]
        public void GuidsAreLookedUpPerCompany()
        {
            AppConfigDataAccess config = AppConfig();
            Guid reminder = Guid.NewGuid(), note = Guid.NewGuid(), interaction = Guid.NewGuid(), provider = Guid.NewGuid();
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID) VALUES (1, 1)");
            StandIn.Sql("INSERT INTO Reminder (ReminderGUID, PatientID, CompanyID) VALUES (@p0, 1, 1)", reminder);
            StandIn.Sql("INSERT INTO Notes (NoteGUID, PatientID, NoteTypeID, DateCreated) VALUES (@p0, 1, 1, '2026-01-01')", note);
            StandIn.Sql("INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID) VALUES (@p0, 1, 1, 1)", interaction);
            StandIn.Sql("INSERT INTO InsuranceProvider (InsuranceProviderGUID, CompanyID, Name) VALUES (@p0, 1, 'Blue')", provider);

            Assert.True(config.CompanyReminderExists(1, reminder) && config.CompanyNoteExists(1, note) && config.CompanyInteractionExists(1, interaction)
                && config.CompanyInsuranceProviderExists(1, provider) && config.InsuranceProviderExists(provider));
            Assert.False(config.CompanyReminderExists(2, reminder) || config.CompanyNoteExists(2, note) || config.CompanyInteractionExists(1, reminder)
                || config.CompanyOfficeExists(2, OfficeGuid) || config.InsuranceProviderExists(reminder));
        }

        [Fact]
        public void ExternalIdsAreCheckedReadAndResolved()
        {
            AppConfigDataAccess config = AppConfig();
            Guid mask = Guid.NewGuid();
            StandIn.Sql("INSERT INTO Equipment (EquipmentID, EquipmentGUID, CompanyID, EquipmentTypeID, Description, ExternalID) VALUES (8, @p0, 1, 2, 'Mask', 'M-1')", mask);

            int recordId;
            Guid guid = config.GetListTypeGUIDByExternalID(1, 2, "M-1", out recordId);

            Assert.True(config.ExternalIDExists("M-1", 2, "admin"));
            Assert.True(config.ExternalIDExists("M-1", 2, 1));
            Assert.False(config.ExternalIDExists("M-1", 2, 2));
            Assert.Equal("M-1", config.GetExternalId(2, 8, "admin"));
            Assert.Equal(new object[] { mask, 8 }, new object[] { guid, recordId });
        }

        [Fact]
        public void DatabaseVersionIsReadAndChecked()
        {
            StandIn.Sql("INSERT INTO DatabaseVersion (Version, DateApplied) VALUES ('7.1', '2025-01-01'), ('7.2', '2026-01-01')");
            AppConfigDataAccess config = AppConfig();

            Assert.Equal("7.2", config.GetCurrentDatabaseVersion());
            Assert.True(config.GetDatabaseVersion("7.1"));
            Assert.False(config.GetDatabaseVersion("8.0"));
        }

        [Fact]
        public void UserFieldDefinitionsGoThroughCustomFieldsAndSystemFieldsAreMadeRequired()
        {
            AppConfigDataAccess config = AppConfig();
            StandIn.Sql("INSERT INTO SystemFields (SystemFieldsID, FieldNameSpaceID, UILabel) VALUES (3, @p0, 'Birth date'), (4, @p0, 'Gender')", (int)UserFieldDefinitionEntity.Patient);

            config.AddUserFieldDefinition(1, new UserFieldDefinition { Label = "Region", ParentEntity = UserFieldDefinitionEntity.Patient, ListOfValues = new List<object> { "North" } });
            string key = config.GetUserFieldDefinitions(1, UserFieldDefinitionEntity.Patient).Keys.Single();
            config.UpdateUserFieldDefinition(key, new UserFieldDefinition { Label = "Area", ListOfValues = new List<object>() });
            string label = config.GetUserFieldDefinitions(1, UserFieldDefinitionEntity.Patient)[key].Label;
            config.SetUserDefinedFieldValues("admin", UserFieldDefinitionEntity.Patient, 500, new Dictionary<string, object> { { key, "East" } });
            object value = new CustomFieldDataAccess(null).GetUserDefinedFieldValues(UserFieldDefinitionEntity.Patient, 500, "admin")[key];
            config.DeleteUserFieldDefinition(1, key);
            config.UpdateSystemFieldDefinition(new SystemFieldDefinition { DefinitionID = (SystemFieldDefinitionID)4, IsRequired = true });
            IList<SystemFieldDefinition> system = config.GetSystemFieldDefinitions(1, UserFieldDefinitionEntity.Patient);

            Assert.Equal("Area", label);
            Assert.Equal("East", value);
            Assert.Empty(config.GetUserFieldDefinitions(1, UserFieldDefinitionEntity.Patient));
            Assert.Equal(new[] { "Birth date:False", "Gender:True" }, system.Select(f => f.Label + ":" + f.IsRequired));
            Assert.Empty(config.GetSystemFieldDefinitions(0, UserFieldDefinitionEntity.Patient));
        }

        [Fact]
        public void PatientGroupsAreAddedRenamedReadAndDeleted()
        {
            AppConfigDataAccess config = new AppConfigDataAccess { Username = "admin", CompanyID = 9 };

            Assert.Equal(DBOperationStatus.Success, config.AddPatientGroup(1, new PatientGroup { Name = "Night shift" }));
            int id = Convert.ToInt32(StandIn.Sql("SELECT GroupID FROM PatientGroup WHERE CompanyID = 1"));
            Assert.Equal(DBOperationStatus.Success, config.UpdatePatientGroup(new PatientGroup { ID = id, Name = "Day shift" }));
            PatientGroup read = config.GetPatientGroup(id);
            config.DeletePatientGroup(1, id);

            Assert.Equal(new object[] { id, "Day shift", true }, new object[] { read.ID, read.Name, read.IsActive });
            Assert.Null(config.GetPatientGroup(id));
        }

        [Fact]
        public void DuplicatePatientGroupNamesAreAConstraintViolation()
        {
            AppConfigDataAccess config = AppConfig();
            config.AddPatientGroup(1, new PatientGroup { Name = "A" });
            config.AddPatientGroup(1, new PatientGroup { Name = "B" });
            int b = Convert.ToInt32(StandIn.Sql("SELECT GroupID FROM PatientGroup WHERE GroupName = 'B'"));

            Assert.Equal(DBOperationStatus.ConstraintViolation, config.AddPatientGroup(1, new PatientGroup { Name = "A" }));
            Assert.Equal(DBOperationStatus.ConstraintViolation, config.UpdatePatientGroup(new PatientGroup { ID = b, Name = "A" }));
            Assert.Equal(DBOperationStatus.Success, config.AddPatientGroup(2, new PatientGroup { Name = "A" }));
            Assert.Equal(DBOperationStatus.Failure, config.UpdatePatientGroup(new PatientGroup { ID = b, Name = null }));
        }

        [Fact]
        public void AllPasswordsOfACompanyAreExpired()
        {
            StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName, LastPasswordChange) VALUES (11, 1, 'nurse', '2026-01-01'), (12, 2, 'other', '2026-01-01')");

            AppConfig().ExpireAllUserPasswordsByCompany(1);

            Assert.Equal("1900|1900|2026", StandIn.Sql("SELECT GROUP_CONCAT(substr(COALESCE(LastPasswordChange, '1900'), 1, 4), '|') FROM (SELECT * FROM Users ORDER BY UserID)"));
        }
    }
}
