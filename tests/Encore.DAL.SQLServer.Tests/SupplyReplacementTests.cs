/*
 * Tests SupplyReplacementDataAccess against a company seeded in the constructor. It covers
 * company, office, insurance provider and equipment settings, the patient work lists, outreach
 * outcomes with the orders and notifications they create, statistics, access checks, the mask
 * prescription queue and the Medicare survey. Each test gets a reset database, inserts rows with
 * raw SQL and calls the data access through Access, which sets the acting username and company 5.
 * The Patient, AwaitingInfo and Outreach helpers build the rows and objects most tests share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.SQLServer.SupplyReplacement;
using Encore.DataContainers;
using Encore.DataContainers.SR;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class SupplyReplacementTests : DatabaseTest
    {
        /// <summary>
        /// Company matches the CompanyID literal 5 written into every seed statement, so the two
        /// must change together.
        /// </summary>
        private const int Company = 5;
        /// <summary>
        /// These GUIDs are static, so every test instance reuses the same values. The constructor
        /// inserts them again into each reset database.
        /// </summary>
        private static readonly Guid NorthGuid = Guid.NewGuid();
        private static readonly Guid SouthGuid = Guid.NewGuid();
        private static readonly Guid AcmeGuid = Guid.NewGuid();
        private static readonly Guid MaskGuid = Guid.NewGuid();

        /// <summary>
        /// Company 5 with offices North (1) and South (2), insurance provider Acme (1), a mask (1), the user "nurse"
        /// who sees every patient and "clerk" who sees only the patients of South.
        /// </summary>
        public SupplyReplacementTests()
        {
            // CountryID 840 is read back through the company settings in
            // CompanySettingsAreWrittenAndReadBack.
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName, CountryID) VALUES (5, @p0, 'Sleep Co', 840)", Guid.NewGuid());
            // Contact rows 1 and 2 hold the work phones that GetSupplyReplacementOffices returns
            // as each office's Phone.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, WorkPhone) VALUES (1, 5, '555-0100'), (2, 5, '555-0200')");
            StandIn.Sql("INSERT INTO Office (OfficeGUID, CompanyID, ContactInformationID, OfficeTypeID, OfficeName, LastUpdateTime) VALUES (@p0, 5, 1, 1, 'North', @p2), (@p1, 5, 2, 1, 'South', @p2)",
                NorthGuid, SouthGuid, DateTime.UtcNow);
            StandIn.Sql("INSERT INTO InsuranceProvider (InsuranceProviderGUID, CompanyID, Name, PlanName) VALUES (@p0, 5, 'Acme', 'Gold')", AcmeGuid);
            StandIn.Sql("INSERT INTO Equipment (EquipmentGUID, CompanyID, EquipmentTypeID, Description) VALUES (@p0, 5, 1, 'Nasal mask')", MaskGuid);
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID) VALUES (1, @p0, 5, 1), (2, @p1, 5, 2)", Guid.NewGuid(), Guid.NewGuid());
            // The access check test shows the effect of the filters: with filter 1, clerk counts
            // only the South patient.
            StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName, PatientAccessFilter) VALUES (1, 5, 'nurse', 0), (2, 5, 'clerk', 1)");
            // UpdateCompanyExtInfo in the settings test does not set SystemSREnabled, so the true
            // read back there comes from this call.
            new SupplyReplacementDataAccess().EnableCompanyForSR(new SRCompany { CompanyID = Company, SystemSREnabled = true, SREnabled = true, OutreachesEnabled = true });
        }

        private static SupplyReplacementDataAccess Access(string user = "nurse")
        {
            // Each call builds a new instance with the acting user and company, so tests call
            // Access again for every operation.
            return new SupplyReplacementDataAccess { Username = user, CompanyID = Company };
        }

        private static Guid Patient(int id, string lastName, int officeId, bool insured = true, bool active = true)
        {
            Guid guid = Guid.NewGuid();
            // The patient ID is also used as the ContactInformationID. IDs must therefore avoid
            // the constructor's contact rows 1 and 2, which is why tests use 11 and up.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, HomePhone) VALUES (@p0, 5, '555-1000')", id);
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, OfficeID, ContactInformationID, FirstName, LastName, BirthDate) VALUES (@p0, @p1, 5, @p2, @p0, 'Pat', @p3, @p4)",
                id, guid, officeId, lastName, new DateTime(1960, 2, 3));
            // PatientUUID is "UUID-" plus the ID, so patient 11 reads back as UUID-11. An
            // uninsured patient gets a null PrimaryInsuranceProviderID instead of provider 1.
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, PatientUUID, SetupDate, Active, PrimaryInsuranceProviderID) VALUES (@p0, 5, @p1, @p2, @p3, @p4)",
                id, "UUID-" + id, new DateTime(2025, 1, 10), active, insured ? (object)1 : DBNull.Value);
            return guid;
        }

        private static void AwaitingInfo(int patientId)
        {
            // Adds the SRPatientInfoEntry row for the patient, with DateCreated set to the current
            // UTC time.
            StandIn.Sql("INSERT INTO SRPatientInfoEntry (PatientID, CompanyID, DateCreated) VALUES (@p0, 5, @p1)", patientId, DateTime.UtcNow);
        }

        private static SROutreach Outreach(int patientId, OutreachOutcome outcome, Guid guid = default(Guid))
        {
            // EligibilityDate is today's UTC date. With the default GUID the save creates a new
            // outreach; passing an existing PatientOutreachGUID updates that outreach instead.
            return new SROutreach
            {
                OutreachGUID = guid, PatientID = patientId, CompanyID = Company, EligibilityDate = DateTime.UtcNow.Date, IsActive = true,
                OutreachOutcome = outcome, OutcomeGenerator = OutreachOutcomeGenerator.User, OutcomeDate = DateTime.UtcNow,
                OutreachContactStatus = OutreachContactStatus.Connected
            };
        }

        [Fact]
        public void CompanySettingsAreWrittenAndReadBack()
        {
            Access().UpdateCompanyExtInfo(new SRCompany
            {
                CompanyID = Company, SREnabled = true, OutreachesEnabled = true, CallerID = "555-9999", ResupplyCycle = 60, MaxOrderAge = 20,
                RemindPatientsWithoutInsurance = true, AskPatientForKit = true, OrderLimit = 7
            });

            SRCompany settings = Access().GetSupplyReplacementCompanySettings(Company);

            // SystemSREnabled reads back true even though this update did not set it. CountryID
            // 840 comes from the seeded Company row.
            Assert.Equal(new object[] { Company, true, "555-9999", 60, 20, true, 7, 840 },
                new object[] { settings.CompanyID, settings.SystemSREnabled, settings.CallerID, settings.ResupplyCycle, settings.MaxOrderAge, settings.AskPatientForKit, settings.OrderLimit, settings.CountryID });
            // Company 6 does not exist, so a settings object with CompanyID 0 comes back instead
            // of null.
            Assert.Equal(0, Access().GetSupplyReplacementCompanySettings(6).CompanyID);
        }

        [Fact]
        public void OutreachEngineAccountsAreListed()
        {
            StandIn.Sql("INSERT INTO SROutreachEngineAccount (AccountIdentifier, AccountName) VALUES ('acc-1', 'Main'), ('acc-2', 'Backup')");

            List<SROutreachEngineAccount> accounts = Access().GetSROutreachEngineAccounts();

            // Accounts come back in insertion order, each pairing identifier with name.
            Assert.Equal(new[] { "acc-1:Main", "acc-2:Backup" }, accounts.Select(a => a.AccountIdentifier + ":" + a.AccountName));
        }

        [Fact]
        public void DisablingAnOfficeClearsItsPatientsFromTheWorkLists()
        {
            Patient(11, "Adams", 1);
            Patient(12, "Baker", 2);
            AwaitingInfo(11);
            AwaitingInfo(12);

            // Disables North and makes it use its office phone as caller ID; South keeps its
            // settings.
            Access().ModifyOfficesExtInfo(new List<SROffice> { new SROffice { CompanyID = Company, OfficeGUID = NorthGuid, SREnabled = false, UseOfficePhoneAsCallerID = true } });

            List<SROffice> offices = Access().GetSupplyReplacementOffices();
            // Each office is rendered as name, SREnabled, UseOfficePhoneAsCallerID and phone, for
            // example North:False:True:555-0100 from contact row 1.
            Assert.Equal(new[] { "North:False:True:555-0100", "South:True:False:555-0200" },
                offices.Select(o => o.OfficeName + ":" + o.SREnabled + ":" + o.UseOfficePhoneAsCallerID + ":" + o.Phone));
            // Both patients were queued, but only Baker in South remains once North is disabled.
            Assert.Equal(new[] { 12 }, Access().GetPatientsAwaitingInfoEntry(PatientSearchType.AllPatients, SRPatientSearchType.PATIENT_AWAITING_INFO_ENTRY_AND_DATE_AND_DO_NOT_CONTACT, true, 10).Select(p => p.PatientID));
        }

        [Fact]
        public void InsuranceProviderSettingsAreWrittenAndReadBack()
        {
            Access().ModifyInsuranceProvidersExtInfo(new List<SRInsuranceProvider>
            {
                new SRInsuranceProvider { CompanyID = Company, InsuranceProviderGUID = AcmeGuid, SREnabled = true, ResupplyCycle = 30, IsMedicareProvider = true, AskTubingQuestion = true }
            });

            SRInsuranceProvider provider = Access().GetSupplyReplacementInsuranceProviders().Single();
            // AskFilterQuestion was not set and reads false. Name and plan come from the seeded
            // InsuranceProvider row.
            Assert.Equal(new object[] { AcmeGuid, "Acme", "Gold", true, 30, true, true, false },
                new object[] { provider.InsuranceProviderGUID, provider.InsuranceProviderName, provider.PlanName, provider.SREnabled, provider.ResupplyCycle, provider.IsMedicareProvider, provider.AskTubingQuestion, provider.AskFilterQuestion });
            Assert.Equal(Company, Access().GetSupplyReplacementInsuranceProviders(Company).Single().CompanyID);
            // ProviderPlan joins the provider name and plan with " - ".
            Assert.Equal("Acme - Gold", Access().GetSupplyReplacementInsuranceProvidersWithOutSettings().Single().ProviderPlan);
        }

        [Fact]
        public void EquipmentObtedexFlagsAreWrittenAndReadBack()
        {
            // EquipmentID 1 is the only equipment row seeded, the mask.
            Access().UpdateEquipments(Company, new List<SREquipment> { new SREquipment { EquipmentID = 1, IsObtedex = true } });

            SREquipment mask = Access().GetEquipmentList(Company, EquipmentType.Mask).Single();

            Assert.Equal(new object[] { MaskGuid, "Nasal mask", true, EquipmentType.Mask }, new object[] { mask.EquipmentGuid, mask.Description, mask.IsObtedex, mask.EquipmentType });
            // The mask was seeded with EquipmentTypeID 1 and reads back as EquipmentType.Mask.
            // Asking for humidifiers yields an empty list.
            Assert.Empty(Access().GetEquipmentList(Company, EquipmentType.Humidifier));
        }

        [Fact]
        public void WorkListsComeFromTheMainOrTheCacheDatabase()
        {
            Patient(11, "Adams", 1);
            Patient(12, "Baker", 1);
            Patient(13, "Clark", 1, active: false);
            AwaitingInfo(11);
            AwaitingInfo(13);
            // Marks Baker as do-not-call. Baker has no info-entry row.
            StandIn.Sql("INSERT INTO SRPatient (PatientID, CompanyID, DoNotCall) VALUES (12, 5, 1)");

            // With AllPatients only patient 11 is listed: Baker is not queued and Clark is
            // inactive.
            Assert.Equal(new[] { 11 }, Access().GetPatientsAwaitingInfoEntry(PatientSearchType.AllPatients, SRPatientSearchType.PATIENT_AWAITING_INFO_ENTRY_AND_DATE_AND_DO_NOT_CONTACT, false, 10).Select(p => p.PatientID));
            // The Archived search returns the inactive Clark instead.
            Assert.Equal(new[] { 13 }, Access().GetPatientsAwaitingInfoEntry(PatientSearchType.Archived, SRPatientSearchType.PATIENT_AWAITING_INFO_ENTRY_AND_DATE_AND_DO_NOT_CONTACT, true, 10).Select(p => p.PatientID));
            // The DO_NOT_CONTACT search lists Baker even though Baker was never queued. Baker's
            // unset eligibility date reads as DateTime.MinValue, and the office and insurer names
            // are joined in.
            SRPatientNeedInfo doNotCall = Access().GetPatientsAwaitingInfoEntry(PatientSearchType.AllPatients, SRPatientSearchType.DO_NOT_CONTACT, false, 10).Single();
            Assert.Equal(new object[] { 12, "Baker", "North", "Acme", true, DateTime.MinValue }, new object[] { doNotCall.PatientID, doNotCall.PatientLastName, doNotCall.OfficeName, doNotCall.PrimaryInsuranceProviderName, doNotCall.DoNotCall, doNotCall.EligibilityDate });
            // Comes back as an empty list, not null.
            Assert.Empty(Access().GetPatientsExpectedInFuture(PatientSearchType.AllPatients, SRPatientSearchType.DO_NOT_CONTACT, true, 3));
        }

        [Fact]
        public void IneligiblePatientsAreThoseWithADisabledOfficeOrInsurance()
        {
            Patient(11, "Adams", 1);
            Patient(12, "Baker", 2, insured: false);
            Access().ModifyOfficesExtInfo(new List<SROffice> { new SROffice { CompanyID = Company, OfficeGUID = NorthGuid, SREnabled = false } });

            // Adams is listed because North is disabled. Baker, who has no insurance, is not
            // listed under the company settings from the constructor.
            SRIneligiblePatient adams = Access().GetIneligiblePatients(PatientSearchType.AllPatients).Single();
            Assert.Equal(new object[] { "UUID-11", "North", false, true, true }, new object[] { adams.PatientUUID, adams.Office, adams.OfficeEnabled, adams.InsuranceEnabled, adams.IsPatientStateActive });

            // Turning RemindPatientsWithoutInsurance off makes the uninsured Baker ineligible too.
            Access().UpdateCompanyExtInfo(new SRCompany { CompanyID = Company, SREnabled = true, RemindPatientsWithoutInsurance = false, ResupplyCycle = 90 });
            Assert.Equal(new[] { "Adams", "Baker" }, Access().GetIneligiblePatients(PatientSearchType.AllPatients).Select(p => p.PatientLastName));
        }

        [Fact]
        public void EligibilityUpdateSavesPhonesDatesAndTheResupplyOrder()
        {
            Patient(11, "Adams", 1);
            AwaitingInfo(11);
            DateTime resupplied = DateTime.UtcNow.Date.AddDays(-10);

            // Saving eligibility with a last resupply date takes Adams off the awaiting-info list
            // and puts Adams on the future list.
            Access().UpdatePatientEligibility(new List<SREligibilityInfo>
            {
                new SREligibilityInfo { CompanyID = Company, PatientID = 11, LastResupplyDate = resupplied, HomePhone = "555-2222", MaskGUID = MaskGuid }
            });

            Assert.Empty(Access().GetPatientsAwaitingInfoEntry(PatientSearchType.AllPatients, SRPatientSearchType.PATIENT_AWAITING_INFO_ENTRY_AND_DATE_AND_DO_NOT_CONTACT, true, 10));
            SRPatientNeedInfo future = Access().GetPatientsExpectedInFuture(PatientSearchType.AllPatients, SRPatientSearchType.PATIENT_WITH_FUTURE_DATE, true, 12).Single();
            // NextEligibleDate is expected 90 days after the last resupply. Since resupplied is
            // ten days ago, that is 80 days ahead. The mask issue date equals the resupply date.
            Assert.Equal(new object[] { "555-2222", resupplied.AddDays(90), "Nasal mask", resupplied }, new object[] { future.HomePhone, future.NextEligibleDate, future.Mask, future.MaskIssuedOn });
            SROrder order = Access().GetOrdersByCompanyID(false, PatientSearchType.AllPatients, true, -12).Single();
            // The eligibility update also records an order dated and fulfilled on the last
            // resupply date, with status 2 and type 2, marked billable.
            Assert.Equal(new object[] { 2, 2, resupplied, resupplied, MaskGuid, true }, new object[] { order.OrderStatusID, order.OrderTypeID, order.OrderDate, order.OrderFullfillmentDate, order.MaskGuid, order.Billable });
            Assert.Empty(Access().GetOrdersByCompanyID(true, PatientSearchType.AllPatients, DateTime.UtcNow.AddYears(-1), null));
        }

        [Fact]
        public void OrderedOutcomeCreatesAnOrderAndAnOrderNotification()
        {
            Guid patientGuid = Patient(11, "Adams", 1);
            // Creates an outreach with outcome None. The read below supplies its GUID, which the
            // later update must pass.
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.None) });
            SRPatientOutreach outreach = Access().GetPatientOutreachByCompany(true, PatientSearchType.AllPatients, true, 1).Single();
            Assert.Equal(new object[] { patientGuid, "Adams", OutreachOutcome.None, OutreachContactStatus.Connected, true }, new object[] { outreach.PatientGUID, outreach.PatientLastName, outreach.OutreachOutcome, outreach.OutreachContactStatus, outreach.IsActive });

            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.Ordered, outreach.PatientOutreachGUID) });

            SRPatientOutreachWithDetails details = Access().GetPatientOutreachDetailsByCompany(false, PatientSearchType.AllPatients).Single();
            // The two saves of the outreach count as two attempts, and the Ordered outcome marks
            // it as resulting in an order.
            Assert.Equal(new object[] { OutreachOutcome.Ordered, true, 2 }, new object[] { details.OutreachOutcome, details.ResultedInOrder, details.NumberOfAttempts });
            SROrder order = Access().GetOrdersByCompanyID(true, PatientSearchType.AllPatients, true, -1).Single();
            // The order created from the outcome has status 0 and type 1 and links back to the
            // outreach. The eligibility order, by contrast, has status 2 and type 2.
            Assert.Equal(new object[] { 0, 1, outreach.PatientOutreachGUID }, new object[] { order.OrderStatusID, order.OrderTypeID, order.PatientOutreachGUID });
            SRNotification notification = Access().GetSupplyReplacementOrderNotifications(1).Single();
            // One type-42 notification is listed for patient 11, with the outreach GUID as its
            // text. The clinical list stays empty.
            Assert.Equal(new object[] { 42, 11, outreach.PatientOutreachGUID.ToString() }, new object[] { notification.NotificationTypeID, notification.PatientID, notification.NotificationText });
            Assert.Empty(Access().GetSupplyReplacementClinicalNotifications(1));
        }

        [Fact]
        public void SavingTheSameOutcomeAgainCreatesNoSecondOrder()
        {
            Patient(11, "Adams", 1);
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.None) });
            Guid guid = Access().GetPatientOutreachByCompany(true, PatientSearchType.AllPatients, true, null).Single().PatientOutreachGUID;

            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.Ordered, guid) });
            // Saving Ordered again on the same outreach does not create a second order.
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.Ordered, guid) });

            Assert.Single(Access().GetOrdersByCompanyID(false, PatientSearchType.AllPatients, false, -1));
        }

        [Fact]
        public void CallBackOutcomeReschedulesAndANewOutreachDeactivatesTheOld()
        {
            Patient(11, "Adams", 1);
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.None) });
            Guid first = Access().GetPatientOutreachByCompany(true, PatientSearchType.AllPatients, true, null).Single().PatientOutreachGUID;

            // Call_Back_In_1_Month is saved on the first outreach. Then a new outreach without a
            // GUID is saved, which becomes the only active one.
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.Call_Back_In_1_Month, first) });
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.None) });

            SRPatientNeedInfo pending = Access().GetPatientsExpectedInFuture(PatientSearchType.AllPatients, SRPatientSearchType.PATIENT_WITH_PENDING_OUTREACH, false, 2).Single();
            // The next eligible date is one month from today, compared by date only, and the
            // upcoming contact date equals it.
            Assert.Equal(DateTime.UtcNow.AddMonths(1).Date, pending.NextEligibleDate.Date);
            Assert.Equal(pending.NextEligibleDate, pending.UpcomingContactDate);
            // The active outreach now has a different GUID from the first.
            Assert.NotEqual(first, Access().GetPatientOutreachByCompany(true, PatientSearchType.AllPatients, false, null).Single().PatientOutreachGUID);
        }

        [Fact]
        public void UpdatingAnOrderClearsItsOrderNotification()
        {
            Patient(11, "Adams", 1);
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.None) });
            Guid guid = Access().GetPatientOutreachByCompany(true, PatientSearchType.AllPatients, true, null).Single().PatientOutreachGUID;
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.Ordered, guid) });
            SROrder order = Access().GetOrdersByCompanyID(false, PatientSearchType.AllPatients, true, -1).Single();

            // Moves the order to status 1 with a note. Afterwards the order notification list is
            // empty.
            Access().UpdateOrderInformation(new List<SROrderInfo>
            {
                new SROrderInfo { OrderID = order.OrderID, OrderGUID = order.OrderGUID, CompanyID = Company, PatientID = 11, PatientOutreachGUID = guid, OrderStatusID = 1, OrderDate = order.OrderDate, OrderNote = "shipped", OrderTypeID = 1 }
            });

            SROrder updated = Access().GetOrdersByCompanyID(true, PatientSearchType.AllPatients, true, -1).Single();
            Assert.Equal(new object[] { 1, "shipped" }, new object[] { updated.OrderStatusID, updated.OrderNote });
            Assert.Empty(Access().GetSupplyReplacementOrderNotifications(1));
        }

        [Fact]
        public void StatisticsCountOrdersAndOutreaches()
        {
            Patient(11, "Adams", 1);
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.None) });
            Guid guid = Access().GetPatientOutreachByCompany(true, PatientSearchType.AllPatients, true, null).Single().PatientOutreachGUID;
            Access().UpdateOutreachInformation(new List<SROutreach> { Outreach(11, OutreachOutcome.Ordered, guid) });
            DateTime now = DateTime.UtcNow;

            // For the current month: one new order, one in total and none complete.
            SRMonthlyOrderStatistics orders = Access().GetOrderStatisticsByCompanyID(3).Single();
            Assert.Equal(new[] { now.Year, now.Month, 1, 1, 0 }, new[] { orders.OrderYear, orders.OrderMonth, orders.NewOrders, orders.TotalOrders, orders.CompleteOrders });
            SRMonthlyOutreachStatistic outreaches = Access().GetPatientOutreachStatsByCompanyID(3).Single();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { outreaches.OutreachAvailable, outreaches.OutreachCompleted, outreaches.OutreachActive });
            // The week containing now: one order, one contact and one connection, and two attempts
            // from the two outreach saves. Weeks start on Monday.
            SRWeeklyOutreachStatistics week = Access().GetWeeklyOutreachStatistics(now.AddDays(-7), now.AddDays(1)).Single();
            Assert.Equal(new[] { 1, 1, 1, 1, 2 }, new[] { week.Orders, week.Total, week.Contacted, week.Connected, week.NumAttempts });
            Assert.Equal(DayOfWeek.Monday, week.StartOfWeek.DayOfWeek);
        }

        [Fact]
        public void ClinicalNotificationsAreListedAndDeleted()
        {
            Patient(11, "Adams", 1);
            Guid notification = Guid.NewGuid();
            StandIn.Sql("INSERT INTO SRNotification (NotificationGUID, NotificationTypeID, PatientID, CompanyID, NotificationText, DateCreated) VALUES (@p0, 44, 11, 5, 'Mask hurts', @p1)", notification, DateTime.UtcNow);

            // A type-44 row shows up in the clinical list, joined with the patient's last name.
            SRNotification listed = Access().GetSupplyReplacementClinicalNotifications(1).Single();
            Assert.Equal(new object[] { notification, "Mask hurts", "Adams" }, new object[] { listed.NotificationGUID, listed.NotificationText, listed.PatientLastName });

            // Clerk sees only South patients and Adams is in North, so clerk's delete leaves the
            // notification in place, while nurse's delete removes it.
            Access("clerk").DeleteNotification(notification);
            Assert.Single(Access().GetSupplyReplacementClinicalNotifications(1));
            Access().DeleteNotification(notification);
            Assert.Empty(Access().GetSupplyReplacementClinicalNotifications(1));
        }

        [Fact]
        public void AccessChecksCountOnlyWhatTheUserAndCompanySee()
        {
            Guid adams = Patient(11, "Adams", 1);
            Guid baker = Patient(12, "Baker", 2);

            // Counts only GUIDs of offices in company 5: North and South count, the random GUID
            // does not.
            Assert.Equal(2, Access().GetOfficesInCompanyCount(new List<Guid> { NorthGuid, SouthGuid, Guid.NewGuid() }));
            Assert.Equal(1, Access().GetInsuranceProvidersInCompanyCount(new List<Guid> { AcmeGuid }));
            Assert.Equal(2, Access().GetUserPatientAccessCount(new List<int> { 11, 12 }));
            // Clerk sees only Baker in South, so the GUID overload counts 1, and the lookup maps
            // Baker's GUID to ID 12.
            Assert.Equal(1, Access("clerk").GetUserPatientAccessCount(new List<Guid> { adams, baker }));
            SRPatient visible = Access("clerk").GetPatientIDsUsingGuids(new List<Guid> { adams, baker }).Single();
            Assert.Equal(new object[] { 12, baker }, new object[] { visible.PatientID, visible.PatientGUID });
        }

        [Fact]
        public void MaskPrescriptionQueueItemsAreAddedUpdatedListedAndDeleted()
        {
            Guid patient = Patient(11, "Adams", 1);
            SRPatientMaskPrescription prescription = new SRPatientMaskPrescription
            {
                PatientID = patient, PrescriptionDate = new DateTime(2026, 3, 4), EquipmentID = 1, EquipmentDesc = "Nasal mask", EquipmentGUID = MaskGuid
            };

            // Adding without a queue ID creates one queue item under 77 and returns true.
            Assert.True(Access().AddUpdateQueueMaskPrescription(prescription, 77, "nurse"));
            int queueId = Access().GetQueueItems(Company, 77).Single().QueueID;
            prescription.EquipmentDesc = "Nasal mask, medium";
            // Passing the queue ID updates that item, including Requestedby, which becomes clerk.
            Access().AddUpdateQueueMaskPrescription(prescription, 77, "clerk", queueId);

            SRPatientMaskPrescription queued = Access().GetQueueItems(Company, 77).Single();
            Assert.Equal(new object[] { "clerk", patient, "Nasal mask, medium", new DateTime(2026, 3, 4) }, new object[] { queued.Requestedby, queued.PatientID, queued.EquipmentDesc, queued.PrescriptionDate });
            // A queue ID with no matching item makes the update throw DataAccessException.
            Assert.Throws<DataAccessException>(() => Access().AddUpdateQueueMaskPrescription(prescription, 77, "nurse", queueId + 1));
            Assert.True(Access().DeleteQueueMask(queueId));
            Assert.Empty(Access().GetQueueItems(Company, 77));
        }

        [Fact]
        public void MedicareSurveyIsReadByOutreach()
        {
            Guid outreach = Guid.NewGuid();
            StandIn.Sql("INSERT INTO SRMedicareSurvey (PatientOutreachGUID, UnopenedSupplies, TubingDysfunctional) VALUES (@p0, 0, 1)", outreach);

            SRMedicareSurveyResponse survey = Access().GetMedicareSurveyByPatientOutreachGUID(outreach);

            // TubingDysfunctional is read as TubingBad. FilterBad was not inserted and reads null.
            Assert.Equal(new object[] { outreach, false, true, null }, new object[] { survey.PatientOutreachGUID, survey.UnopenedSupplies, survey.TubingBad, survey.FilterBad });
            // An unknown outreach GUID gives a survey with Guid.Empty, not null.
            Assert.Equal(Guid.Empty, Access().GetMedicareSurveyByPatientOutreachGUID(Guid.NewGuid()).PatientOutreachGUID);
        }
    }
}
