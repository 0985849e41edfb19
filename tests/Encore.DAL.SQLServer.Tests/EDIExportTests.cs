/*
 * Runs EDIExportDataAccess against the test database reached through StandIn.Sql. The constructor
 * seeds company 1 with two offices, user 10 and patients 20 (active) and 21 (inactive). Each test
 * adds the rows one export needs, calls the export through Export() and checks the result. Most
 * tests read the same data twice: once company-wide and once for a listed set of ids. Many pass
 * two trailing numbers that pick the export schema, and fields such as ExternalID are expected
 * empty in earlier schemas and filled in later ones. Interaction, Questionnaire,
 * DevicePrescription and TherapyDownload build the rows that several tests share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Encore.DAL.SQLServer.EDIBulkExport;
using Encore.DataContainers.Security;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.BusinessUnits;
using Encore.EDI.DataContainers.Types.Insurance;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.EDI.DataContainers.Types.DeviceData;
using Encore.EDI.DataContainers.Types.People;
using Encore.EDI.DataContainers.Types.Reminder;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    /// <summary>
    /// The EDI export against the stand-in: company 1 with a home-care office (1) and a sleep lab (2), clinician 10
    /// ("nurse"), active patient 20 and inactive patient 21, their interactions, prescriptions and reference data.
    /// </summary>
    public class EDIExportTests : DatabaseTest
    {
        /// <summary>
        /// These are the PersonGUIDs of patient 20 and person 10. Assertions compare exported GUID
        /// fields (PatientGUID, CreatedBy, FromUserGuid, PrescribedBy, ClinicianGUID) against them,
        /// so the export is expected to turn stored person ids into these GUIDs.
        /// </summary>
        internal static readonly Guid PatientGuid = new Guid("0b6f4a52-1f0e-4c3a-9d1e-5f3a2b1c0d20");
        internal static readonly Guid ClinicianGuid = new Guid("0b6f4a52-1f0e-4c3a-9d1e-5f3a2b1c0d10");

        /// <summary>
        /// xUnit builds a new instance for each [Fact], so this seeding runs ahead of every test.
        /// Later assertions depend on these values: patient 20 has GenderID 2, MaritalStatusID 2,
        /// threshold 88, clinician 10 and sleep lab 2, while patient 21 is inactive with SleepDrID
        /// and SleepLabID both -1.
        /// </summary>
        public EDIExportTests()
        {
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName) VALUES (1, @p0, 'Acme DME')", Guid.NewGuid());
            // Contact row 3 serves both offices and, later, the insurance provider; rows 1 and 2
            // belong to patients 20 and 21. Tests read city and phone values from these rows.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, Address1, City, HomePhone, Email) VALUES (1, 1, '1 Main St', 'Ottawa', '555-0120', 'pat@acme.test'), (2, 1, NULL, 'Hull', '555-0121', NULL), (3, 1, '9 Lab Rd', 'Ottawa', NULL, NULL)");
            // Office 1 (type 1) is where both patients and person 10 sit. Office 2 has
            // OfficeTypeID 2, and the export tests treat it as patient 20's sleep lab through
            // Patient.SleepLabID.
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, TimeZoneID, OfficeGUID, OfficeName, LastUpdateTime, ExternalID) VALUES (1, 1, 3, 1, 4, @p0, 'Main Office', '2025-01-01', 'OFF-1'), (2, 1, 3, 2, 4, @p1, 'Sleep Lab', '2025-01-01', 'LAB-2')", Guid.NewGuid(), Guid.NewGuid());
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, FirstName, LastName, Title) VALUES (10, @p0, 1, 1, 'Nina', 'Nurse', 'RN')", ClinicianGuid);
            StandIn.Sql("INSERT INTO Users (UserID, UserName, CompanyID, ExternalID) VALUES (10, 'nurse', 1, 'U-10')");
            // Roles 1 and 5 are expected to come out as Clinician and OfficeAdministrator, in that
            // order, in the clinician and user containers.
            StandIn.Sql("INSERT INTO PersonRole (PersonID, RoleID) VALUES (10, 1), (10, 5)");
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, ContactInformationID, GenderID, MaritalStatusID, FirstName, MiddleName, LastName, BirthDate) VALUES (20, @p0, 1, 1, 1, 2, 2, 'Pat', 'Q', 'Brown', '1960-05-04'), (21, @p1, 1, 1, 2, 1, 0, 'Al', NULL, 'Adams', NULL)",
                PatientGuid, Guid.NewGuid());
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, ClinicianID, SleepDrID, SleepLabID, PatientUUID, DateCreated, Active, StartOfDayHour, PatientPreferredContactMethodID, LowSaturationThreshold) VALUES (20, 1, 10, -1, 2, 'P-20', '2025-12-01', 1, 8, 2, 88), (21, 1, 10, -1, -1, 'P-21', '2025-12-01', 0, 0, 0, NULL)");
            // The thread principal is set to user nurse of company 1, matching the Username and
            // CompanyID that Export() and the other data-access objects are given.
            Thread.CurrentPrincipal = new GenericPrincipal(new EncoreIdentity("nurse") { CompanyId = 1 }, new string[0]);
        }

        /// <summary>
        /// A fresh EDIExportDataAccess is built on each call, with the same user and company as the
        /// seeded principal; tests call this once per query instead of reusing one object.
        /// </summary>
        internal static EDIExportDataAccess Export()
        {
            return new EDIExportDataAccess { Username = "nurse", CompanyID = 1 };
        }

        /// <summary>An interaction of a patient; returns its id.</summary>
        internal static int Interaction(int patientID, int type, string time, int createdBy = 10)
        {
            // InteractionTime and LastUpdateTime both take @p2, so a row's update time equals its
            // interaction time, which the delta test relies on. SCOPE_IDENTITY gives the generated
            // id, converted from the object StandIn.Sql returns. CreatedBy defaults to person 10,
            // which is why CreatedBy fields are compared with ClinicianGuid.
            return Convert.ToInt32(StandIn.Sql("INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy) VALUES (NEWID(), 1, @p0, @p1, @p2, @p2, @p3); SELECT CAST(SCOPE_IDENTITY() AS INT)",
                patientID, type, time, createdBy));
        }

        [Fact]
        public void PatientSelectionKeepsActivePatientsAndInactiveOnesWithRecentInteractions()
        {
            // Patient 21 is inactive. This interaction lies two and a half hours before the first
            // cutoff below and eight and a half hours before the second.
            Interaction(21, 1, "2026-03-05 15:30:00");

            IList<PatientSelection> recent = Export().GetPatientSelection(1, new DateTime(2026, 3, 5, 18, 0, 0));
            IList<PatientSelection> later = Export().GetPatientSelection(1, new DateTime(2026, 3, 6));

            // Sequence equality is order-sensitive, so the selection is expected sorted with
            // patient 21's last name ahead of patient 20's, and with the inactive patient still
            // present at the earlier cutoff.
            Assert.Equal(new[] { "Adams", "Brown" }, recent.Select(p => p.PatientLastName));
            // At the later cutoff the inactive patient drops out, leaving only patient 20 with
            // office and clinician names joined in.
            PatientSelection pat = later.Single();
            Assert.Equal(PatientGuid, pat.PatientGUID);
            Assert.Equal("Main Office", pat.OfficeName);
            Assert.Equal("Nurse", pat.ClinicianLastName);
        }

        [Fact]
        public void PatientDeltaHasPatientsWithInteractionsUpdatedAfterTheExport()
        {
            Interaction(20, 1, "2026-03-01");
            Interaction(21, 1, "2026-03-10");

            // Both interactions fall after the second argument, but only patient 21's falls after
            // the first. A lone P-21 result therefore shows that the first argument bounds the
            // delta and that inactive patients are not filtered out.
            IList<PatientSelection> delta = Export().GetPatientDelta(new DateTime(2026, 3, 5), new DateTime(2026, 1, 1));

            Assert.Equal("P-21", delta.Single().FacilityPatientID);
        }

        [Fact]
        public void PatientDemographicsComeWithMappedGenderAndSettingsFrom24On()
        {
            // Setting definition 2, stored at hierarchy level 5 for entity 20, is the single
            // setting expected on patient 20 in the later schema.
            StandIn.Sql("INSERT INTO EntitySettingValue (EntityHierarchyLevelID, EntityID, EntitySettingDefinitionID, Value) VALUES (5, 20, 2, 'on')");
            // A third patient is added through PatientDataAccess. Its id must appear in the
            // company-wide call below, alongside inactive patient 21.
            int added = new PatientDataAccess { Username = "nurse", CompanyID = 1 }.InsertPatient(new Encore.DataContainers.People.Patient(new Encore.DataContainers.People.Person("Ann", "Lee")) { DmeOffice = { Id = 1 } });

            // The test expects PatientSettings to be null with schema (2, 3) and filled with (2,
            // 4). In both, gender id 2 and marital status id 2 map to Female and Married.
            IDictionary<int, PatientDT> v23 = Export().GetPatients(new List<int> { 20 }, 2, 3);
            IDictionary<int, PatientDT> v24 = Export().GetPatients(1, 2, 4);

            PatientDT pat = v23[20];
            Assert.Equal("Brown", pat.LastName);
            Assert.Equal(Encore.EDI.DataContainers.Gender.Female, pat.PatientGender);
            Assert.Equal(Encore.EDI.DataContainers.MaritalStatus.Married, pat.PatientMaritalStatus);
            Assert.Equal(88, pat.LowSaturationThreshold);
            Assert.Null(pat.PatientSettings);
            Assert.Equal(new[] { 20, 21, added }, v24.Keys.OrderBy(k => k));
            Assert.Equal("on", v24[20].PatientSettings.Single().SettingValue);
            Assert.Equal(2, v24[20].PatientSettings.Single().SettingDefinitionId);
        }

        /// <summary>Answers of a questionnaire interaction (QuestionNum 1..n).</summary>
        internal static int Questionnaire(int patientID, int type, string time, params int[] answers)
        {
            // Answers are stored as QuestionNum 1 to n in argument order; with no answers, only
            // the interaction row is written.
            int id = Interaction(patientID, type, time);
            for (int i = 0; i < answers.Length; i++)
            {
                StandIn.Sql("INSERT INTO QuestionnaireTest (InteractionID, PatientID, QuestionNum, Answer) VALUES (@p0, @p1, @p2, @p3)", id, patientID, i + 1, answers[i]);
            }

            return id;
        }

        [Fact]
        public void FosqInteractionsComeWithTheirThirtyAnswers()
        {
            // Type 3 is asserted to export as InteractionTypes.FOSQ. Only four answers are stored
            // here.
            Questionnaire(20, 3, "2026-02-01", 4, 3, 2, 1);
            Questionnaire(21, 40, "2026-02-02", 1, 1);

            IDictionary<int, IList<FOSQDT>> company = Export().GetExpressFosqInteractions(1);
            IDictionary<int, IList<FOSQDT>> listed = Export().GetFosqInteractions(new List<int> { 21 });

            FOSQDT fosq = company[20].Single();
            Assert.Equal(Encore.DataContainers.InteractionTypes.FOSQ, fosq.InteractionType2);
            Assert.Equal(ClinicianGuid, fosq.CreatedBy);
            // Thirty questions come back from four stored answers, and the fifth answer is 0, so
            // unanswered questions are expected to be padded with zero answers.
            Assert.Equal(30, fosq.Questions.Count);
            Assert.Equal(new[] { 4, 3, 2, 1, 0 }, fosq.Questions.Take(5).Select(q => q.Answer));
            // Patient 21 has only a type 40 interaction, so the company-wide FOSQ call has one key
            // and the call listing 21 is empty.
            Assert.Single(company);
            Assert.Empty(listed);
        }

        [Fact]
        public void EssInteractionsOfListedPatients()
        {
            Questionnaire(20, 40, "2026-02-01", 3, 2, 1, 0, 1, 2, 3, 3);
            Questionnaire(21, 40, "2026-02-02", 1);

            IDictionary<int, IList<ESSDT>> listed = Export().GetESSInteractions(new List<int> { 20 });
            // Patient 21's single-answer ESS still makes the company-wide call return key 21. The
            // call listing only 20 keeps all eight answers in QuestionNum order.
            IDictionary<int, IList<ESSDT>> company = Export().GetESSInteractions(1);

            Assert.Equal(new[] { 3, 2, 1, 0, 1, 2, 3, 3 }, listed[20].Single().Questions.Select(q => q.Answer));
            Assert.Equal(new[] { 20, 21 }, company.Keys.OrderBy(k => k));
        }

        [Fact]
        public void ShortFosqInteractionsOfListedPatients()
        {
            // Both type 42 interactions belong to patient 20, one with ten answers and one with
            // two.
            Questionnaire(20, 42, "2026-02-01", 1, 2, 3, 4, 1, 2, 3, 4, 1, 2);
            Questionnaire(20, 42, "2026-02-03", 4, 4);

            IDictionary<int, IList<ShortFOSQDT>> listed = Export().GetShortFosqInteractions(new List<int> { 20, 21 });
            IDictionary<int, IList<ShortFOSQDT>> company = Export().GetShortFosqInteractions(1);

            // Two entries come back per call. Contains checks the ten-answer one without depending
            // on the order of the two interactions.
            Assert.Equal(2, listed[20].Count);
            Assert.Contains(listed[20], i => i.Questions.Select(q => q.Answer).SequenceEqual(new[] { 1, 2, 3, 4, 1, 2, 3, 4, 1, 2 }));
            Assert.Equal(2, company[20].Count);
        }

        [Fact]
        public void PatientContactsCarryReasonAndTypeExternalIDsFrom23On()
        {
            int id = Interaction(20, 5, "2026-02-01");
            Guid reason = Guid.NewGuid();
            // The contact type and reason carry ExternalIDs CT-1 and CR-1. Schema (2, 2) is
            // expected to leave the reason's external id empty despite CR-1, while (2, 3) exposes
            // both ids and the reason GUID.
            StandIn.Sql("INSERT INTO PatientContactType (PatientContactTypeID, CompanyID, Description, ContactTypeGUID, ExternalID) VALUES (1, 1, 'Phone', NEWID(), 'CT-1')");
            StandIn.Sql("INSERT INTO ContactReason (ContactReasonID, CompanyID, Description, ContactReasonGUID, ExternalID) VALUES (1, 1, 'Mask leak', @p0, 'CR-1')", reason);
            StandIn.Sql("INSERT INTO PatientContact (InteractionID, CompanyID, PatientContactTypeID, ContactReasonID, ContactDate, Notes) VALUES (@p0, 1, 1, 1, '2026-02-01', 'called')", id);

            PatientContactDT v22 = Export().GetPatientContacts(1, 2, 2)[20].Single();
            PatientContactDT v23 = Export().GetPatientContacts(new List<int> { 20 }, 2, 3)[20].Single();

            Assert.Equal("Mask leak", v22.ContactReason);
            Assert.Equal("Phone", v22.ContactType);
            Assert.Equal("", v22.ContactReasonExternalID);
            Assert.Equal("called", v23.Notes);
            Assert.Equal("CR-1", v23.ContactReasonExternalID);
            Assert.Equal(reason, v23.ContactReasonGUID);
            Assert.Equal("CT-1", v23.ContactTypeExternalID);
            // Schema (1, 9) is expected to be refused with DataAccessException instead of being
            // answered.
            Assert.Throws<DataAccessException>(() => Export().GetPatientContacts(1, 1, 9));
        }

        [Fact]
        public void PhoneInComplianceWithTheAveragesTheTableHas()
        {
            int id = Interaction(20, 4, "2026-02-01");
            // Every column, including the four average columns, is filled, so company-wide and
            // listed reads can be checked against stored values.
            StandIn.Sql("INSERT INTO PhoneInCompliance (InteractionID, CompanyID, TherapyStartDate, TotalBlowerHours, TotalSessions4Hours, TotalTherapyHours, Checksum, HumidifierSettings, TherapyHours7DayAvg, TherapyHours30DayAvg, Sessions4HoursIn7Days, Sessions4HoursIn30Days) VALUES (@p0, 1, '2026-01-01', 120.5, 20, 110.25, 77, 3, 6.5, 5.5, 6, 25)", id);

            PhoneInComplianceDT company = Export().GetPhoneInComplianceInteractions(1)[20].Single();
            PhoneInComplianceDT listed = Export().GetPhoneInComplianceInteractions(new List<int> { 20 })[20].Single();

            Assert.Equal(110.25, company.TotalTherapyHours);
            Assert.Equal(77, company.Checksum);
            Assert.Equal(6.5, company.TherapyHours7DayAverage);
            Assert.Equal(25, listed.SessionsMoreThan4HoursIn30Days);
        }

        [Fact]
        public void PhoneInComplianceWithoutTheAverageColumnsLeavesThemZero()
        {
            // Dropping the four average columns makes the export read a table without them. The
            // test then expects those properties to be 0 rather than a failure.
            StandIn.Sql("ALTER TABLE PhoneInCompliance DROP COLUMN TherapyHours7DayAvg; ALTER TABLE PhoneInCompliance DROP COLUMN TherapyHours30DayAvg; ALTER TABLE PhoneInCompliance DROP COLUMN Sessions4HoursIn7Days; ALTER TABLE PhoneInCompliance DROP COLUMN Sessions4HoursIn30Days");
            int id = Interaction(20, 4, "2026-02-01");
            // Only TotalTherapyHours and Checksum are given; all other columns of the row are left
            // out.
            StandIn.Sql("INSERT INTO PhoneInCompliance (InteractionID, CompanyID, TotalTherapyHours, Checksum) VALUES (@p0, 1, 42.5, 9)", id);

            PhoneInComplianceDT company = Export().GetPhoneInComplianceInteractions(1)[20].Single();
            PhoneInComplianceDT listed = Export().GetPhoneInComplianceInteractions(new List<int> { 20 })[20].Single();

            Assert.Equal(42.5, company.TotalTherapyHours);
            Assert.Equal(0, company.TherapyHours7DayAverage);
            Assert.Equal(9, listed.Checksum);
            Assert.Equal(0, listed.SessionsMoreThan4HoursIn7Days);
        }

        [Fact]
        public void ComplianceVicInteractions()
        {
            int id = Interaction(20, 8, "2026-02-01");
            // One ComplianceVIC row on a type 8 interaction; the company-wide and listed reads
            // must each find it under patient 20.
            StandIn.Sql("INSERT INTO ComplianceVIC (InteractionID, CompanyID, DaysMoreThan4Hours, Checkcode, ProvidedBy, RecordedBy, StartDateFromDevice) VALUES (@p0, 1, 21, 'AB12', 'device', 'nurse', '2026-01-01')", id);

            ComplianceVICDT company = Export().GetComplianceVICInteractions(1)[20].Single();
            ComplianceVICDT listed = Export().GetComplianceVICInteractions(new List<int> { 20 })[20].Single();

            Assert.Equal(21, company.DaysMoreThan4Hours);
            Assert.Equal("AB12", listed.Checkcode);
            Assert.Equal(new DateTime(2026, 1, 1), listed.StartDateFromDevice);
        }

        [Fact]
        public void ComplianceVic90InteractionsOrNoneWithoutTheTable()
        {
            int id = Interaction(20, 9, "2026-02-01");
            // Best30StartDate is set but no Best30EndDate column is written, so Best30EndDate is
            // expected to stay null.
            StandIn.Sql("INSERT INTO ComplianceVIC90 (InteractionID, CompanyID, VIC90Code, CompliantDays, DaysWithUsage, StartDate, EndDate, Best30StartDate, AverageTherapyHoursPerDay, RangeAchieved) VALUES (@p0, 1, 'V90', 70, 80, '2025-11-01', '2026-01-30', '2025-12-01', 6.25, 1)", id);

            ComplianceVIC90DT company = Export().GetComplianceVIC90Interactions(1)[20].Single();
            ComplianceVIC90DT listed = Export().GetComplianceVIC90Interactions(new List<int> { 20 })[20].Single();
            // The table is dropped only after both reads. The final call then expects an empty
            // result, not an exception, when the table no longer exists.
            StandIn.Sql("DROP TABLE ComplianceVIC90");

            Assert.Equal((byte?)70, company.CompliantDays);
            Assert.Equal(6.25, company.AverageTherapyHoursPerDay);
            Assert.True(listed.RangeAchieved);
            Assert.Null(listed.Best30EndDate);
            Assert.Empty(Export().GetComplianceVIC90Interactions(1));
        }

        [Fact]
        public void ComplianceInactiveDaysPerPatient()
        {
            // Two inactive days for patient 20 and one for patient 21. The call listing 21 must
            // leave key 20 out entirely.
            StandIn.Sql("INSERT INTO PatientComplianceInactiveDays (PatientID, CompanyID, InactiveDayDate) VALUES (20, 1, '2026-01-03'), (20, 1, '2026-01-04'), (21, 1, '2026-01-05')");

            IDictionary<int, IList<DateTime>> company = Export().GetComplianceInactiveDays(1);
            IDictionary<int, IList<DateTime>> listed = Export().GetComplianceInactiveDays(new List<int> { 21 });

            Assert.Equal(new[] { new DateTime(2026, 1, 3), new DateTime(2026, 1, 4) }, company[20].OrderBy(d => d));
            Assert.Equal(new DateTime(2026, 1, 5), listed[21].Single());
            Assert.False(listed.ContainsKey(20));
        }

        [Fact]
        public void InteractionStubsOfDownloads()
        {
            // Only the first interaction gets a Download row. A single stub carrying the first
            // interaction's time shows that stubs are drawn from downloads only.
            int download = Interaction(20, 1, "2026-02-01");
            Interaction(20, 1, "2026-02-02");
            StandIn.Sql("INSERT INTO Download (InteractionID, CompanyID, UnitSerial) VALUES (@p0, 1, 'SN1')", download);

            InteractionBaseDT company = Export().GetInteractionStubs(1)[20].Single();
            InteractionBaseDT listed = Export().GetInteractionStubs(new List<int> { 20 })[20].Single();

            Assert.Equal(new DateTime(2026, 2, 1), company.InteractionTime);
            Assert.Equal(company.EntityId, listed.EntityId);
            Assert.Equal(ClinicianGuid, listed.CreatedBy);
        }

        [Fact]
        public void DownloadPrescriptionLinks()
        {
            int download = Interaction(20, 1, "2026-02-01");
            int rx = Interaction(20, 6, "2026-01-01");
            StandIn.Sql("INSERT INTO DownloadPrescription (DownloadInteractionID, PrescriptionInteractionID, CompanyID) VALUES (@p0, @p1, 1)", download, rx);
            // InteractionGUID comes from NEWID() in Interaction(), so it is read back as text to
            // learn the DownloadGUID the export should report.
            Guid downloadGuid = Guid.Parse((string)StandIn.Sql("SELECT CAST(InteractionGUID AS NVARCHAR(50)) FROM Interaction WHERE InteractionID = @p0", download));

            DownloadPrescriptionLinkDT company = Export().GetPatientDownloadPrescriptionLinks(1)[20].Single();
            DownloadPrescriptionLinkDT listed = Export().GetPatientDownloadPrescriptionLinks(new List<int> { 20 }, 1)[20].Single();

            Assert.Equal(downloadGuid, company.DownloadGUID);
            Assert.Equal(company.PrescriptionGUID, listed.PrescriptionGUID);
        }

        [Fact]
        public void RemindersAndTheInteractionsThatResolvedThem()
        {
            Guid reminder = Guid.NewGuid();
            // CreateById 10 should come out as ClinicianGuid. InteractionReminders ties the type 5
            // interaction to reminder 1, which the reminder-interaction calls report with both
            // GUIDs.
            StandIn.Sql("INSERT INTO Reminder (ReminderID, ReminderGUID, PatientID, CompanyID, CreationDate, DueDate, ReminderText, Duration, Increment, CreateById) VALUES (1, @p0, 20, 1, '2026-01-01', '2026-02-01', 'Call back', 2, 1, 10)", reminder);
            int id = Interaction(20, 5, "2026-02-01");
            StandIn.Sql("INSERT INTO InteractionReminders (InteractionID, ReminderID) VALUES (@p0, 1)", id);

            ReminderDT company = Export().GetReminders(1)[20].Single();
            ReminderDT listed = Export().GetReminders(new List<int> { 20 })[20].Single();
            ReminderInteractionDT resolved = Export().GetReminderInteractions(1)[20].Single();
            ReminderInteractionDT listedResolved = Export().GetReminderInteractions(new List<int> { 20 })[20].Single();

            Assert.Equal("Call back", company.ReminderText);
            Assert.Equal(2, listed.Duration);
            Assert.Equal(ClinicianGuid, listed.CreatedByGuid);
            Assert.Equal(reminder, resolved.ReminderGuid);
            Assert.Equal(resolved.InteractionGuid, listedResolved.InteractionGuid);
        }

        [Fact]
        public void NotesWithTheirSenderAndRecipient()
        {
            // toUserID -1 names no person, and the test expects it exported as Guid.Empty;
            // fromUserID 10 maps to ClinicianGuid.
            StandIn.Sql("INSERT INTO Notes (NoteGUID, PatientID, NoteTypeID, NoteText, toUserID, fromUserID, DateCreated) VALUES (NEWID(), 20, 1, 'mask refit', -1, 10, '2026-02-01')");

            NoteDT company = Export().GetNotes(1)[20].Single();
            NoteDT listed = Export().GetNotes(new List<int> { 20 })[20].Single();

            Assert.Equal("mask refit", company.NoteText);
            Assert.Equal(ClinicianGuid, company.FromUserGuid);
            Assert.Equal(Guid.Empty, listed.ToUserGuid);
            Assert.Equal(1, listed.NoteType);
        }

        /// <summary>
        /// A device prescription of patient 20: the interaction, the prescription (id 1), a history row, and settings
        /// definitions 1 (Epap low, 2nd generation), 7 (ramp, Integer) and 8 (mode text, String).
        /// </summary>
        internal static int DevicePrescription(string table = "Prescriptions")
        {
            int id = Interaction(20, 6, "2026-01-10");
            StandIn.Sql("INSERT INTO Devices (DeviceID, DeviceCode) VALUES (3, 'DEV-3')");
            StandIn.Sql("INSERT INTO CircuitTypes (CircuitTypeID, Description) VALUES (1, 'Single limb')");
            // Settings definitions 4, 7 and 8 have data types Float, Integer and String. The tests
            // expect these data types to decide each exported value's type.
            StandIn.Sql("INSERT INTO PrescriptionSettingsDefinition (PrescriptionSettingsDefinitionID, SettingCode, DataType) VALUES (4, 'EPAP_LO', 'Float'), (7, 'RAMP', 'Integer'), (8, 'MODE', 'String')");
            // The table argument switches between the current schema and Prescriptions_Old. Only
            // "Prescriptions" adds CircuitTypeID, PrescriptionStateID and PrescriptionTypeID with
            // values 1, 2 and 1; with "Prescriptions_Old" the column list and values end at
            // UnitModeID and 2.
            StandIn.Sql("INSERT INTO " + table + " (PrescriptionID, InteractionID, CompanyID, DeviceID, PrescribedBy, Comments, SerialNumber, UnitModelNumber, CheckSum, UnitModeID"
                + (table == "Prescriptions" ? ", CircuitTypeID, PrescriptionStateID, PrescriptionTypeID" : "") + ") VALUES (1, @p0, 1, 3, 10, 'nightly', 'SN-1', 'M-1', 99, 2" + (table == "Prescriptions" ? ", 1, 2, 1" : "") + ")", id);
            // The history row goes to the table that matches the chosen prescription table, so
            // each schema's history read finds one row.
            StandIn.Sql("INSERT INTO " + (table == "Prescriptions" ? "PrescriptionHistory" : "PrescriptionHistory_Old") + " (PrescriptionID, PrescriptionTypeID, ActionDate) VALUES (1, 1, '2026-01-10')");
            return id;
        }

        [Fact]
        public void ThirdGenerationDevicePrescriptionsWithSettingsAndHistories()
        {
            DevicePrescription();
            // PrescriptionSettings row 5 groups the decimal, int and string values below under
            // unit mode 1. The export is expected to return that group as the one Settings entry,
            // with UnitMode CPAP.
            StandIn.Sql("INSERT INTO PrescriptionSettings (PrescriptionSettingsID, PrescriptionID, UnitModeID, Rank) VALUES (5, 1, 1, 1)");
            StandIn.Sql("INSERT INTO PrescriptionSettingsDecimal (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value) VALUES (5, 1, 4, 6.5)");
            StandIn.Sql("INSERT INTO PrescriptionSettingsInt (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value) VALUES (5, 1, 7, 15)");
            StandIn.Sql("INSERT INTO PrescriptionSettingsString (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value) VALUES (5, 1, 8, 'auto')");

            // Schemas (2, 4) and (3, 0) are both expected to yield DevicePrescription3DT; any
            // other container type would make the cast throw.
            var company = (DevicePrescription3DT)Export().GetDevicePrescriptions(1, 2, 4)[20].Single();
            var listed = (DevicePrescription3DT)Export().GetDevicePrescriptions(new List<int> { 20 }, 3, 0)[20].Single();

            Assert.Equal("DEV-3", company.DeviceCode);
            Assert.Equal("Single limb", company.CircuitType);
            Assert.Equal(ClinicianGuid, company.PrescribedBy);
            Assert.Equal(1, (int)company.PrescriptionHistories.Single().PrescriptionType);
            PrescriptionSettingsDataDT settings = company.Settings.Single();
            Assert.Equal("CPAP", settings.UnitMode);
            Assert.Equal(new[] { "EPAP_LO", "MODE", "RAMP" }, settings.DeviceSettings.Select(d => d.SettingCode).OrderBy(c => c));
            // Definition 7's Integer data type is expected to appear as ValueType typeof(int).
            Assert.Equal(typeof(int), settings.DeviceSettings.Single(d => d.SettingCode == "RAMP").ValueType);
            Assert.Equal(3, listed.Settings.Single().DeviceSettings.Count);
            Assert.Equal("SN-1", listed.SerialNumber_LotNumber);
        }

        [Fact]
        public void SecondGenerationDevicePrescriptionsMapEpapAndValueTypes()
        {
            DevicePrescription();
            // No PrescriptionSettings group row is inserted; these values point at
            // PrescriptionSettingsID 0 and directly at prescription 1.
            StandIn.Sql("INSERT INTO PrescriptionSettingsDecimal (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value) VALUES (0, 1, 4, 6.5)");
            StandIn.Sql("INSERT INTO PrescriptionSettingsInt (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value) VALUES (0, 1, 7, 15)");

            // Schemas (2, 2) and (2, 3) yield DevicePrescription2DT. Definition id 4 is expected
            // to map to DeviceSettingType.Epap with SettingType Float.
            var company = (DevicePrescription2DT)Export().GetDevicePrescriptions(1, 2, 2)[20].Single();
            var listed = (DevicePrescription2DT)Export().GetDevicePrescriptions(new List<int> { 20 }, 2, 3)[20].Single();

            Assert.Equal(3, company.DeviceID);
            Assert.Equal(99, company.CheckSum);
            DeviceSettingsData2DT epap = company.Settings.Single(d => d.PrescriptionSettingsDefinitionId == Encore.EDI.DataContainers.Types.Interaction.DeviceSettingType.Epap);
            Assert.Equal(ValueFormatTypes.Float, epap.SettingType);
            Assert.Equal(ValueFormatTypes.Integer, listed.Settings.Single(d => (int)d.PrescriptionSettingsDefinitionId == 7).SettingType);
            Assert.Single(listed.PrescriptionHistories);
            // Schema (1, 0) is expected to be refused with DataAccessException.
            Assert.Throws<DataAccessException>(() => Export().GetDevicePrescriptions(1, 1, 0));
        }

        [Fact]
        public void DataDrivenConversionReadsTheOldPrescriptionTables()
        {
            DevicePrescription("Prescriptions_Old");
            // Only the old tables hold this prescription and its int setting of 12; the old
            // settings table has no PrescriptionSettingsID column.
            StandIn.Sql("INSERT INTO PrescriptionSettingsInt_Old (PrescriptionID, PrescriptionSettingsDefinitionID, Value) VALUES (1, 7, 12)");

            var rx = (DevicePrescription2DT)Export().GetDevicePrescriptions_DataDrivenConversion(20)[20].Single();

            Assert.Equal("nightly", rx.Comments);
            // Comparing through Convert.ToInt64 lets the assertion hold whatever integral type
            // SettingValue carries.
            Assert.Equal(12L, Convert.ToInt64(rx.Settings.Single().SettingValue));
            Assert.Equal(new DateTime(2026, 1, 10), rx.PrescriptionHistories.Single().ActionDate);
        }

        [Fact]
        public void EquipmentPrescriptionsOfEachSchemaAndTheDataDrivenConversion()
        {
            Guid mask = Guid.NewGuid();
            StandIn.Sql("INSERT INTO Equipment (EquipmentID, EquipmentGUID, CompanyID, EquipmentTypeID, Description) VALUES (1, @p0, 1, 1, 'Full face mask')", mask);
            int id = Interaction(20, 7, "2026-01-12");
            // The current-table row (PrescriptionTypeID 3, lot LOT-7) and the older
            // Prescriptions_Old row both use equipment 1. The schema calls are expected to return
            // only the current row, and the data-driven conversion only the old one.
            StandIn.Sql("INSERT INTO Prescriptions (InteractionID, CompanyID, PrescriptionTypeID, EquipmentID, PrescribedBy, Comments, SerialNumber) VALUES (@p0, 1, 3, 1, 10, 'size M', 'LOT-7')", id);
            int old = Interaction(20, 7, "2025-01-12");
            StandIn.Sql("INSERT INTO Prescriptions_Old (InteractionID, CompanyID, EquipmentID, PrescribedBy, Comments, SerialNumber) VALUES (@p0, 1, 1, 10, 'size S', 'LOT-1')", old);

            // EquipmentTypeID 1 is expected to export as EquipmentType.Mask. Schema (2, 3) adds
            // the equipment GUID.
            AccessoryPrescriptionDT v22 = Export().GetEquipmentPrescriptions(1, 2, 2)[20].Single();
            AccessoryPrescriptionDT v23 = Export().GetEquipmentPrescriptions(new List<int> { 20 }, 2, 3)[20].Single();
            AccessoryPrescriptionDT converted = Export().GetEquipmentPrescriptions_DataDrivenConversion(20).Single();

            Assert.Equal("Full face mask", v22.Description);
            Assert.Equal(Encore.DataContainers.EquipmentType.Mask, v22.EquipmentType2);
            Assert.Equal(ClinicianGuid, v22.PrescribedBy);
            Assert.Equal(mask, v23.EquipmentGUID);
            Assert.Equal("LOT-7", v23.SerialNumber_LotNumber);
            Assert.Equal("size S", converted.Comments);
        }

        /// <summary>A download interaction of patient 20 with its therapy data in the warehouse.</summary>
        internal static int TherapyDownload(byte[] data, Compression.CompressionTypes compression, bool compressed)
        {
            int id = Interaction(20, 1, "2026-02-01");
            // DownloadSourceID 2 is expected to export as TransportTypes.Internet. Serial, model
            // and firmware version come from this row.
            StandIn.Sql("INSERT INTO Download (InteractionID, CompanyID, DownloadSourceID, UnitSerial, UnitModel, DeviceFirmwareVersion, DateCreated) VALUES (@p0, 1, 2, 'SN-9', 'M-9', '1.2', '2026-02-01')", id);
            // The data is gzip-compressed when compressed is true or the type is not Raw;
            // otherwise the bytes are stored as given. For example, (GZip, true) and (Invalid,
            // true) both store gzip bytes, (Raw, false) stores the bytes unchanged, and the
            // CompressionTypeID column always records the requested type.
            StandIn.Sql("EncoreWarehouse", "INSERT INTO TherapyDataRepository (CompanyID, InteractionID, Version, SerializedType, TherapyData, CompressionTypeID, Compressed) VALUES (1, @p0, 3, 20, @p1, @p2, @p3)",
                id, compressed || compression != Compression.CompressionTypes.Raw ? Compression.Compression.Compress(data, Compression.CompressionTypes.GZip) : data, (int)compression, compressed);
            return id;
        }

        [Fact]
        public void TherapyDownloadsAreDecompressedForEachSchema()
        {
            byte[] data = { 1, 2, 3, 4, 5 };
            // Both schema (2, 1) and schema (2, 2) are expected to return the original five bytes
            // from the gzip-stored blob.
            int id = TherapyDownload(data, Compression.CompressionTypes.GZip, true);

            TherapyDownloadsDT v21 = Export().GetPatientTherapyData(20, 2, 1);
            TherapyDownloadsDT v22 = Export().GetPatientTherapyData(20, 2, 2);

            DownloadDT download = v22.Downloads.Single();
            Assert.Equal(PatientGuid, v22.PatientGuid);
            Assert.Equal(data, download.TherapyData);
            Assert.Equal("SN-9", download.DeviceSerial);
            Assert.Equal(Zentevik.Obtedex.TherapyDataContainers.Base.TransportTypes.Internet, download.TransportSource);
            Assert.Equal(id, download.DownloadInteractionID);
            Assert.Equal(data, v21.Downloads.Single().TherapyData);
        }

        [Fact]
        public void RawTherapyDataIsPassedThroughAndInvalidRejected()
        {
            TherapyDownload(new byte[] { 9 }, Compression.CompressionTypes.Raw, false);

            // Raw bytes stored uncompressed are expected to pass through unchanged in both
            // schemas.
            Assert.Equal(new byte[] { 9 }, Export().GetPatientTherapyData(20, 2, 1).Downloads.Single().TherapyData);
            Assert.Equal(new byte[] { 9 }, Export().GetPatientTherapyData(20, 2, 3).Downloads.Single().TherapyData);
            // A second download whose type is Invalid while its bytes are gzip makes the whole (2,
            // 3) read throw DataAccessException.
            TherapyDownload(new byte[] { 9 }, Compression.CompressionTypes.Invalid, true);
            Assert.Throws<DataAccessException>(() => Export().GetPatientTherapyData(20, 2, 3));
        }

        [Fact]
        public void WaveFormsPerDownloadAndSession()
        {
            int id = Interaction(20, 1, "2026-02-01");
            var channel = new Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannel
            {
                ChannelInfo = new Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannelInfo { StartTime = new DateTime(2026, 2, 1, 22, 0, 0), SamplesPerSecond = 5 },
                Samples = new[] { 1.5f, 2.5f }
            };
            Zentevik.Obtedex.TherapyDataContainers.Serialization.ImEncoreVersioned blob = null;
            // The serializer fills blob, which starts null, with the serialized bytes, version and
            // type for session 7. The insert copies all three, gzip-compressing the bytes.
            Zentevik.Obtedex.TherapyDataContainers.Serialization.EncoreTypeSerializer.Serialize(7, channel, ref blob);
            StandIn.Sql("EncoreWarehouse", "INSERT INTO WaveForms (CompanyID, InteractionID, AppSessionID, PeriodicChannelTypeID, WaveFormData, Version, SerializedType, CompressionTypeID) VALUES (1, @p0, 7, 1, @p1, @p2, @p3, 3)",
                id, Compression.Compression.Compress(blob.SerializedData, Compression.CompressionTypes.GZip), blob.Version, (int)blob.VersionedType);

            // Results are keyed by download interaction id, then by session id, here 7, then hold
            // the list of channels.
            IDictionary<int, IDictionary<uint, List<Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.Channel>>> waveForms = Export().GetWaveFormData(20, 2, 4);
            StandIn.Sql("EncoreWarehouse", "DELETE FROM WaveForms");
            int old = Interaction(20, 1, "2025-02-01");
            // The older row is built from the same bytes with a four-byte count of 1 spliced in
            // after the first four bytes, making a one-channel list. It is stored uncompressed,
            // with version 1 and SerializedType 20.
            byte[] channelList = blob.SerializedData.Take(4).Concat(BitConverter.GetBytes(1)).Concat(blob.SerializedData.Skip(4)).ToArray();
            StandIn.Sql("EncoreWarehouse", "INSERT INTO WaveForms (CompanyID, InteractionID, AppSessionID, PeriodicChannelTypeID, WaveFormData, Version, SerializedType, CompressionTypeID, Compressed) VALUES (1, @p0, 3, 1, @p1, 1, 20, 0, 0)",
                old, channelList);
            // Schema (2, 1) must read the uncompressed list stored under session 3 and give back
            // the same samples.
            IDictionary<int, IDictionary<uint, List<Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.Channel>>> v21 = Export().GetWaveFormData(20, 2, 1);

            var read = (Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannel)waveForms[id][7].Single();
            Assert.Equal(new[] { 1.5f, 2.5f }, read.Samples);
            Assert.Equal(5, read.ChannelInfo.SamplesPerSecond);
            Assert.Equal(new[] { 1.5f, 2.5f }, ((Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannel)v21[old][3].Single()).Samples);
        }

        [Fact]
        public void ChannelSetListRowIsExportedAsTheSessionsChannels()
        {
            int id = Interaction(20, 1, "2026-02-01");
            var flow = new Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannel { ChannelInfo = new Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannelInfo(), Samples = new[] { 1.5f } };
            var leak = new Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.CompressedChannel { ChannelInfo = new Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannelInfo(), Data = new byte[] { 4, 2 } };
            Zentevik.Obtedex.TherapyDataContainers.Serialization.ImEncoreVersioned first = null, second = null;
            Zentevik.Obtedex.TherapyDataContainers.Serialization.EncoreTypeSerializer.Serialize(7, flow, ref first);
            Zentevik.Obtedex.TherapyDataContainers.Serialization.EncoreTypeSerializer.Serialize(7, leak, ref second);
            // Two channels are joined into one list: the first four bytes of the first blob, a
            // count of 2, and then each blob's bytes after its first four. The list is stored as
            // SerializedType 23, version 1, gzip.
            byte[] channelList = first.SerializedData.Take(4).Concat(BitConverter.GetBytes(2)).Concat(first.SerializedData.Skip(4)).Concat(second.SerializedData.Skip(4)).ToArray();
            StandIn.Sql("EncoreWarehouse", "INSERT INTO WaveForms (CompanyID, InteractionID, AppSessionID, PeriodicChannelTypeID, WaveFormData, Version, SerializedType, CompressionTypeID) VALUES (1, @p0, 7, 1, @p1, 1, 23, 3)",
                id, Compression.Compression.Compress(channelList, Compression.CompressionTypes.GZip));

            List<Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.Channel> session = Export().GetWaveFormData(20, 2, 2)[id][7];

            // The read keeps list order, so the periodic channel is at index 0 and the compressed
            // one at index 1.
            Assert.Equal(new[] { 1.5f }, ((Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.PeriodicChannel)session[0]).Samples);
            Assert.Equal(new byte[] { 4, 2 }, ((Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic.CompressedChannel)session[1]).Data);
        }

        [Fact]
        public void EquipmentContainersAndAccessoryMappings()
        {
            // EquipmentTypeID 3 is expected to export as EquipmentType.Accessory. Schema (2, 2) is
            // expected to hide ExternalID EQ-1, and schema (2, 3) to show it.
            StandIn.Sql("INSERT INTO Equipment (EquipmentID, EquipmentGUID, CompanyID, EquipmentTypeID, Description, ExternalID) VALUES (1, NEWID(), 1, 3, 'Filter', 'EQ-1')");
            int id = Interaction(20, 7, "2026-01-12");
            StandIn.Sql("INSERT INTO Prescriptions (InteractionID, CompanyID, PrescriptionTypeID, EquipmentID) VALUES (@p0, 1, 4, 1)", id);

            Encore.EDI.DataContainers.Types.Prescription.Equipment v22 = Export().GetAllEquipmentDataContainers(1, 2, 2).Single();
            Encore.EDI.DataContainers.Types.Prescription.Equipment v23 = Export().GetAllEquipmentDataContainers(1, 2, 3).Single();
            // The accessory mapping is found through patient 20's prescription row for equipment
            // 1.
            AccessoryMapping mapping = Export().GetAccessoryMappingList(new List<int> { 20 }, 1, 2, 4).Single();

            Assert.Equal("Filter", v22.Description);
            Assert.Equal("", v22.ExternalID);
            Assert.Equal("EQ-1", v23.ExternalID);
            Assert.Equal(Encore.DataContainers.EquipmentType.Accessory, mapping.EquipmentType);
            Assert.Equal("EQ-1", mapping.ExternalID);
        }

        [Fact]
        public void OfficeMappingsAndContainers()
        {
            // Patient 20 belongs to office 1, so each mapping list holds only that office.
            // ExternalID is expected to be empty in schema (2, 3) and filled in (2, 4).
            IList<FacilityMapping> v23 = Export().GetOfficeMappingList(new List<int> { 20 }, 1, 2, 3);
            IList<FacilityMapping> v24 = Export().GetOfficeMappingList(new List<int> { 20 }, 1, 2, 4);
            // The company-wide containers include office 1 with its external id and contact row
            // 3's city. Listing office 1 in schema (2, 2) hides the external id.
            var all = Export().GetAllOfficeDataContainers(1, 2, 4);
            var listed = Export().GetOfficeDataContainers(new List<int> { 1 }, 1, 2, 2);

            Assert.Equal("Main Office", v23.Single().Name);
            Assert.Equal("", v23.Single().ExternalID);
            Assert.Equal("OFF-1", v24.Single().ExternalID);
            Assert.Contains(all, o => o.OfficeName == "Main Office" && o.ExternalID == "OFF-1" && o.City == "Ottawa");
            Assert.Equal("Main Office", listed.Single().OfficeName);
            Assert.Equal("", listed.Single().ExternalID);
        }

        [Fact]
        public void ClinicianMappingsAndContainersWithTheirRoles()
        {
            ClinicianMapping mapping = Export().GetClinicianMappingList(new List<int> { 20 }, 1, 2, 4).Single();
            Encore.EDI.DataContainers.Types.People.Clinician all = Export().GetAllClinicianDataContainers(1, 2, 4).Single();
            Encore.EDI.DataContainers.Types.People.Clinician listed = Export().GetClinicianDataContainers(new List<int> { 10 }, 1, 2, 3).Single();

            Assert.Equal(ClinicianGuid, mapping.ClinicianGUID);
            Assert.Equal("U-10", mapping.ExternalID);
            Assert.Equal("nurse", all.UserName);
            // Array equality is ordered: role 1 (Clinician) must come before role 5
            // (OfficeAdministrator).
            Assert.Equal(new[] { EncoreRoleType.Clinician, EncoreRoleType.OfficeAdministrator }, all.UserRoles.ToArray());
            Assert.Equal("U-10", all.ExternalID);
            // Schema (2, 3) leaves ExternalID empty but still returns both roles.
            Assert.Equal("", listed.ExternalID);
            Assert.Equal(2, listed.UserRoles.Count);
        }

        [Fact]
        public void ClinicalAssistantMappingsAndContainers()
        {
            // Person 11 holds role 8 and is tied to patient 20 only as CreatedBy of the
            // interaction below, which is what the mapping list for patient 20 is expected to
            // find.
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, FirstName, LastName) VALUES (11, NEWID(), 1, 1, 'Cal', 'Assist')");
            StandIn.Sql("INSERT INTO Users (UserID, UserName, CompanyID, ExternalID) VALUES (11, 'assist', 1, 'U-11')");
            StandIn.Sql("INSERT INTO PersonRole (PersonID, RoleID) VALUES (11, 8)");
            Interaction(20, 5, "2026-02-01", 11);

            ClinicalAssistantMapping mapping = Export().GetClinicalAssistantMappingList(new List<int> { 20 }, 1, 2, 4).Single();
            ClinicalAssistant all = Export().GetAllClinicalAssistantDataContainers(1, 2, 4).Single();
            ClinicalAssistant listed = Export().GetClinicalAssistantDataContainers(new List<int> { 11 }, 1, 2, 2).Single();

            Assert.Equal("Assist", mapping.LastName);
            Assert.Equal("assist", all.UserName);
            Assert.Equal(EncoreRoleType.ClinicalAssistant, all.UserRoles.Single());
            Assert.Equal("Cal", listed.FirstName);
        }

        [Fact]
        public void UserMappingsAndContainersAreTheOtherUsersButTheSystemAdministrator()
        {
            // Persons 12 and 14 both hold role 6. The mapping and company-wide lists are expected
            // to contain only 14, leaving out the ENCOREADMIN user and person 10 (roles 1 and 5).
            // Listing id 10 explicitly still returns that user with both roles.
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, FirstName, LastName) VALUES (12, NEWID(), 1, 1, 'Root', 'Admin'), (14, NEWID(), 1, 1, 'Cleo', 'Clerk')");
            StandIn.Sql("INSERT INTO Users (UserID, UserName, CompanyID, ExternalID) VALUES (12, 'ENCOREADMIN', 1, NULL), (14, 'clerk', 1, 'U-14')");
            StandIn.Sql("INSERT INTO PersonRole (PersonID, RoleID) VALUES (12, 6), (14, 6)");

            IList<UserMapping> mappings = Export().GetUserMappingList(new List<int> { 20 }, 1, 2, 4);
            IList<Encore.EDI.DataContainers.Types.People.User> all = Export().GetAllUserDataContainers(1, 2, 3);
            IList<Encore.EDI.DataContainers.Types.People.User> listed = Export().GetUserDataContainers(new List<int> { 10 }, 1, 2, 4);

            Assert.Equal("Clerk", mappings.Single().LastName);
            Assert.Equal("U-14", mappings.Single().ExternalID);
            Assert.Equal("clerk", all.Single().UserName);
            Assert.Equal("nurse", listed.Single().UserName);
            Assert.Equal(new[] { EncoreRoleType.Clinician, EncoreRoleType.OfficeAdministrator }, listed.Single().UserRoles.ToArray());
        }

        [Fact]
        public void PhysicianMappingsAndContainers()
        {
            // Contact row 4 gives the physician a city and work phone. CompanyPhysicians carries
            // the company's external id PH-30.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, City, WorkPhone) VALUES (4, 1, 'Kanata', '555-0199')");
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, ContactInformationID, FirstName, LastName, Title) VALUES (30, NEWID(), 1, 4, 'Dan', 'Doctor', 'MD')");
            StandIn.Sql("INSERT INTO Physician (PhysicianID, CompanyID, SpecialtyID, UPIN, HospitalAffiliation) VALUES (30, 1, 1, 'UP-30', 'General')");
            StandIn.Sql("INSERT INTO CompanyPhysicians (CompanyID, PersonID, ExternalID) VALUES (1, 30, 'PH-30')");
            // Pointing SleepDrID at 30 is what links the physician to patient 20 for the mapping
            // lists. SpecialtyID 1 is expected to export as the text Sleep Medicine.
            StandIn.Sql("UPDATE Patient SET SleepDrID = 30 WHERE PatientID = 20");

            PhysicianMapping v22 = Export().GetPhysicianMappingList(new List<int> { 20 }, 1, 2, 2).Single();
            PhysicianMapping v23 = Export().GetPhysicianMappingList(new List<int> { 20 }, 1, 2, 3).Single();
            Encore.EDI.DataContainers.Types.People.Physician all = Export().GetAllPhysicianDataContainers(1, 2, 4).Single();
            Encore.EDI.DataContainers.Types.People.Physician listed = Export().GetPhysicianDataContainers(new List<int> { 30 }, 1, 2, 2).Single();

            Assert.Equal("UP-30", v22.Upin);
            Assert.Equal("PH-30", v23.ExternalID);
            Assert.Equal("Sleep Medicine", all.Specialty);
            Assert.Equal("Kanata", all.City);
            Assert.Equal("PH-30", all.CompanyPhysicianExternalID);
            Assert.Equal("Doctor", listed.LastName);
        }

        [Fact]
        public void SleepLabMappingsAndContainers()
        {
            // The lab is added through AppConfigDataAccess, and patient 20 is pointed at the
            // returned id.
            var lab = new Encore.DataContainers.BusinessUnits.Office(Encore.DataContainers.OfficeTypes.SleepLab) { Name = "Night Lab", ExternalId = "LAB-9" };
            int id = new AppConfigDataAccess { Username = "nurse", CompanyID = 1 }.AddSleepLab(lab);
            StandIn.Sql("UPDATE Patient SET SleepLabID = @p0 WHERE PatientID = 20", id);

            FacilityMapping v22 = Export().GetSleepLabMappingList(new List<int> { 20 }, 1, 2, 2).Single();
            FacilityMapping v23 = Export().GetSleepLabMappingList(new List<int> { 20 }, 1, 2, 3).Single();
            // Single() requires the company-wide call to return only this added lab, not office 2
            // from the seed data.
            var all = Export().GetAllSleepLabDataContainers(1, 2, 4).Single();
            var listed = Export().GetSleepLabDataContainers(new List<int> { id }, 1, 2, 1).Single();

            Assert.Equal("Night Lab", v22.Name);
            Assert.Equal("LAB-9", v23.ExternalID);
            Assert.Equal("LAB-9", all.CompanySleepLabExternalID);
            Assert.Equal("Night Lab", listed.SleepLabName);
        }

        [Fact]
        public void InsuranceProviderMappingsAndContainers()
        {
            Guid provider = Guid.NewGuid();
            // The provider shares contact row 3 and is linked to patient 20 through
            // InsuranceProviderID1. Schema (2, 2) gives the GUID, and (2, 3) adds ExternalID.
            StandIn.Sql("INSERT INTO InsuranceProvider (InsuranceProviderID, InsuranceProviderGUID, CompanyID, Name, PlanName, ExternalID, ContactInformationID, ContactName) VALUES (1, @p0, 1, 'Blue Shield', 'Gold', 'INS-1', 3, 'Ivy')", provider);
            StandIn.Sql("UPDATE Patient SET InsuranceProviderID1 = 1 WHERE PatientID = 20");

            FacilityMapping v22 = Export().GetInsuranceProviderMappingList(new List<int> { 20 }, 1, 2, 2).Single();
            FacilityMapping v23 = Export().GetInsuranceProviderMappingList(new List<int> { 20 }, 1, 2, 3).Single();
            var all = Export().GetAllInsuranceProviderDataContainers(1, 2, 4).Single();
            var listed = Export().GetInsuranceProviderDataContainers(new List<int> { 1 }, 1, 2, 2).Single();

            Assert.Equal(provider, v22.FacilityGUID);
            Assert.Equal("INS-1", v23.ExternalID);
            Assert.Equal("Gold", all.PlanName);
            Assert.Equal("INS-1", all.ExternalID);
            Assert.Equal("Blue Shield", listed.Name);
        }

        [Fact]
        public void PatientMappingsAndTheirCount()
        {
            // Both patients are mapped, and the company count is 2, so the inactive patient is
            // counted too.
            IList<PatientMapping> mappings = Export().GetPatientMappingList(new List<int> { 20, 21 }, 1);
            int count = Export().GetExpressMappingPatientCount(1);

            Assert.Equal(2, mappings.Count);
            PatientMapping pat = mappings.Single(m => m.PatientID == 20);
            Assert.Equal(PatientGuid, pat.PatientGUID);
            Assert.Equal(ClinicianGuid, pat.ClinicianGUID);
            Assert.Equal("P-20", pat.FacilityPatientID);
            Assert.Equal(2, count);
        }

        [Fact]
        public void DeviceTrialAndDeviceStatus()
        {
            // Trial and status rows are keyed by serial and model with no company column, and the
            // calls take no company argument.
            StandIn.Sql("INSERT INTO DeviceTrialStatus (SerialNumber, UnitModel, TotalAutoTrialDays, AutoTrialRxDaysIssued, AutoTrialRxDaysUsed, IsInAutoTrialMode) VALUES ('SN-1', 'M-1', 30, 14, 3, 1)");
            StandIn.Sql("INSERT INTO DeviceStatus (SerialNumber, UnitModel, TotalAutoTrialDays, AutoTrialRxDaysUsed, GPAPCapable) VALUES ('SN-2', 'M-2', 10, 2, 1)");

            AutoIQTrialStatusDT trial = Export().GetAutoIQTrialStatusData().Single();
            DeviceStatusDT status = Export().GetDeviceStatusData().Single();
            // After the table is dropped, the status read is expected to return an empty list
            // rather than throw.
            StandIn.Sql("DROP TABLE DeviceStatus");

            Assert.Equal((ushort)30, trial.TotalAutoTrialDays);
            Assert.Equal((byte)3, trial.AutoTrialRxdaysUsed);
            Assert.True(trial.IsInAutoTrialMode);
            Assert.Equal("SN-2", status.SerialNumber);
            Assert.True(status.GPAPCapable);
            Assert.Empty(Export().GetDeviceStatusData());
        }

        [Fact]
        public void OfficeAdministratorAndClinicianOfACompany()
        {
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, FirstName, LastName) VALUES (13, NEWID(), 1, 1, 'Cy', 'Chief')");
            // Person 13 gets role 5, and removing person 10's role 5 below leaves 13 as the only
            // office administrator, while 10 keeps role 1.
            StandIn.Sql("INSERT INTO Users (UserID, UserName, CompanyID) VALUES (13, 'chief', 1); INSERT INTO PersonRole (PersonID, RoleID) VALUES (13, 5)");
            StandIn.Sql("DELETE FROM PersonRole WHERE PersonID = 10 AND RoleID = 5");

            Assert.Equal("chief", Export().GetOfficeAdminUserForCompany(1));
            Assert.Equal("nurse", Export().GetClinicianForCompany(1));
            // Company 2 has no seeded users, so null is expected instead of an exception.
            Assert.Null(Export().GetOfficeAdminUserForCompany(2));
        }
    }
}
