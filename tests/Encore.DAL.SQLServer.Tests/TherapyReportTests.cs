/*
 * Integration tests for the reporting queries of TherapyDataAccess and EDIUTherapyDataAccess, run
 * against the rows the constructor seeds. Each test reads through the data-access classes and
 * checks exact values derived from that seed: CNAM billing totals and compliance, patient lookups,
 * cross-patient lists and statistics, phone-in compliance, device-source mapping and the intended
 * leak table. The EDIU class shares the interaction lookup but throws NotImplementedException for
 * billing, prescription lookup and source mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Encore.DAL.Interface.Reporting;
using Encore.DAL.SQLServer.Reporting;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class TherapyReportTests : DatabaseTest
    {
        /// <summary>
        /// Day 0 of the seeded therapy; the interaction, cycle and office times are all offsets
        /// from it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 3, 1);

        /// <summary>
        /// Seed.People plus: both patients in office 7, patient 20 with a device and a modem, ten days of therapy
        /// (3.5 hours on seven of them, 1 hour on three) in a billing cycle, and phone-in compliance for patient 21.
        /// </summary>
        public TherapyReportTests()
        {
            Seed.People();
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID) VALUES (7, 1)");
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime) VALUES (7, 1, 7, 1, @p0, 'North', @p1)",
                Guid.NewGuid(), Start);
            StandIn.Sql("UPDATE Person SET OfficeID = 7, BirthDate = @p0 WHERE PersonID IN (20, 21)", new DateTime(1960, 5, 6));
            // Interaction 100 belongs to patient 20 at Start, and interaction 200 belongs to
            // patient 21 five days later. The patient lookups and the phone-in rows depend on
            // these IDs.
            StandIn.Sql("INSERT INTO Interaction (InteractionID, InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime) VALUES "
                + "(100, @p0, 1, 20, 50, @p2), (200, @p1, 1, 21, 12, @p3)", Guid.NewGuid(), Guid.NewGuid(), Start, Start.AddDays(5));
            StandIn.Sql("INSERT INTO Prescription (PrescriptionID, InteractionID, PatientID, DeviceID, DeviceModel, SerialNumber, StartDate) VALUES (40, 100, 20, 2, 'AutoSet', 'SN-1', @p0)", Start);
            StandIn.Sql("INSERT INTO PatientModem VALUES (20, 'M-20')");
            for (int day = 0; day < 10; day++)
            {
                // Days 0 to 6 get 3.5 hours and days 7 to 9 get 1 hour. That totals 7 × 3.5 + 3 ×
                // 1 = 27.5, the TotalUsage the billing test expects.
                StandIn.Sql("INSERT INTO TherapyDay VALUES (20, @p0, @p1)", Start.AddDays(day), day < 7 ? 3.5 : 1.0);
            }

            // The cycle runs from Start to day 9, covering all ten seeded therapy days; C1 comes
            // back as ReimbursementCode.
            StandIn.Sql("INSERT INTO CNAMBillingCycle VALUES (20, @p0, @p1, @p2, 'C1')", Start.AddDays(10), Start, Start.AddDays(9));
            // Only interaction 200 gets compliance data, so in the statistics patient 21 has one
            // phone-in and patient 20 has none.
            StandIn.Sql("INSERT INTO PhoneInCompliance (InteractionID, CompanyID, TotalTherapyHours, TherapyHours30DayAvg, Sessions4HoursIn30Days) VALUES (200, 1, 150, 5.0, 25)");
        }

        [Fact]
        public void CnamBillingReportSumsTheCycle()
        {
            // Company 1 has exactly one billing row; company 2 has none, checked below.
            CNAMBillingReportData row = new TherapyDataAccess().GetCNAMBillingReportData(1).Single();

            // DaysMeetingUsageThreshold is 7: the seven 3.5-hour days count and the three 1-hour
            // days do not, so 7 of 10 days is compliant.
            Assert.Equal(new object[] { "Acme DME", "SN-1", "M-20", "Brown", 27.5, 7, true, "C1", "AutoSet" },
                new object[] { row.CompanyName, row.DeviceSerialNumber, row.ModemEncoreID, row.PatientLastName, row.TotalUsage, row.DaysMeetingUsageThreshold, row.Compliant, row.ReimbursementCode, row.ModelNumber });
            Assert.Equal(new[] { new DateTime(1960, 5, 6), Start, Start.AddDays(9) }, new[] { row.PatientDateOfBirth, row.CycleStartDate, row.CycleEndDate });
            Assert.Empty(new TherapyDataAccess().GetCNAMBillingReportData(2));
        }

        [Fact]
        public void CnamCycleBelowSeventyPercentIsNotCompliant()
        {
            // Dropping day 0 to 1 hour leaves 6 of 10 qualifying days, which turns the cycle
            // non-compliant.
            StandIn.Sql("UPDATE TherapyDay SET UsageHours = 1 WHERE TherapyDate = @p0", Start);

            Assert.False(new TherapyDataAccess().GetCNAMBillingReportData(1).Single().Compliant);
        }

        [Fact]
        public void PatientIsFoundByInteractionOrPrescription()
        {
            TherapyDataAccess therapy = new TherapyDataAccess();

            // Prescription 41 does not exist, so the lookup returns 0 rather than throwing.
            // Interaction 200 is resolved through the EDIU class.
            Assert.Equal(new[] { 20, 21, 20, 0 },
                new[] { therapy.GetPatientIDByInteraction(100), new EDIUTherapyDataAccess().GetPatientIDByInteraction(200), therapy.GetPatientIDByPrescription(40), therapy.GetPatientIDByPrescription(41) });
        }

        [Fact]
        public void CrossPatientDataAndStatistics()
        {
            TherapyDataAccess therapy = new TherapyDataAccess { Username = "nurse" };
            // The patient filter for the statistics query: a table named EntityList with one
            // EntityID column holding patient 20.
            DataTable patients = new DataTable("EntityList");
            patients.Columns.Add("EntityID", typeof(int));
            patients.Rows.Add(20);

            DataTable data = therapy.GetCrossPatientData(1, "7", "FirstName", "", "0").Tables[0];
            // Start to day 4 spans five days of 3.5 hours each, giving 5 days with data, 5 with
            // usage and an average of 3.5.
            DataRow stats = therapy.GetCrossPatientStatistics(1, patients, "usage", Start, Start.AddDays(4), 4, false).Tables[0].Rows.Cast<DataRow>().Single();

            // Office filter "7" returns both seeded patients, ordered by first name.
            Assert.Equal(new[] { "Al", "Pat" }, data.Rows.Cast<DataRow>().Select(r => (string)r["FirstName"]));
            Assert.Equal(new object[] { 20, 5, 5, 3.5 }, new object[] { stats["PatientID"], stats["DaysWithData"], stats["DaysWithUsage"], stats["AverageUsageHours"] });
            // Office 8 has no patients, so the result is an empty table, not an error.
            Assert.Equal(0, therapy.GetCrossPatientData(1, "8", "LastName", "", "0").Tables[0].Rows.Count);
            // With the last argument true, the same single-day range reports all ten seeded days.
            Assert.Equal(10, therapy.GetCrossPatientStatistics(1, patients, "usage", Start, Start, 4, true).Tables[0].Rows[0]["DaysWithData"]);
        }

        [Fact]
        public void PhonedInComplianceDataAndStatistics()
        {
            TherapyDataAccess therapy = new TherapyDataAccess();

            // Only patient 21 has phone-in compliance, so exactly one row comes back.
            DataRow latest = therapy.GetCrossPatientPhonedInComplianceData("nurse", 1, "7", "LastName", "", "1").Rows.Cast<DataRow>().Single();
            DataRow[] stats = therapy.GetCrossPatientPhonedInComplianceStatistics("nurse", 1, new List<int> { 20, 21 }, "usage", Start, Start.AddDays(10)).Tables[0].Rows.Cast<DataRow>().ToArray();

            Assert.Equal(new object[] { 21, 150.0, 5.0 }, new object[] { latest["PatientID"], latest["TotalTherapyHours"], latest["TherapyHours30DayAvg"] });
            // The first row shows 0 phone-ins and the second shows 1; the second carries the
            // seeded value of 25.
            Assert.Equal(new object[] { 0, 1 }, stats.Select(r => r["PhoneInCount"]));
            Assert.Equal(25, stats[1]["Sessions4HoursIn30Days"]);
        }

        [Fact]
        public void DeviceDataSourcesMapOneToOne()
        {
            ITherapyDataAccess therapy = new TherapyDataAccess();

            // Each DAL value maps to its matching container value. An undefined value such as 999
            // throws TherapyDeviceDataException instead of passing through.
            Assert.Equal(DeviceDataSource.DREAM_STATION, therapy.mapDeviceDataSource(DalDeviceDataSource.DreamStation));
            Assert.Equal(DeviceDataSource.INVACARE_SOLO_RAI, therapy.mapDeviceDataSource(DalDeviceDataSource.INVACARE_SOLO_RAI));
            Assert.Throws<TherapyDeviceDataException>(() => therapy.mapDeviceDataSource((DalDeviceDataSource)999));
        }

        [Fact]
        public void IntendedLeakTableFromTheDatabaseOrBuiltIn()
        {
            // TherapyDataAccess reads these two stored rows back.
            StandIn.Sql("INSERT INTO IntendedLeak VALUES (40, 17), (45, 19)");

            IDictionary<int, int> stored = new TherapyDataAccess().GetIntendedLeakTable();
            // The EDIU class returns a built-in table regardless of the stored rows. It has 73
            // entries keyed 40, 45, … up to 40 + 5 × 72 = 400.
            IDictionary<int, int> builtIn = new EDIUTherapyDataAccess().GetIntendedLeakTable();

            Assert.Equal(new[] { 17, 19 }, new[] { stored[40], stored[45] });
            Assert.Equal(73, builtIn.Count);
            Assert.Equal(Enumerable.Range(0, 73).Select(i => 40 + 5 * i), builtIn.Keys.OrderBy(k => k));
            Assert.Equal(17, builtIn[40]);
        }

        [Fact]
        public void EdiuVariantDoesNotProduceReports()
        {
            ITherapyDataAccess ediu = new EDIUTherapyDataAccess();

            Assert.Throws<NotImplementedException>(() => ediu.GetCNAMBillingReportData(1));
            Assert.Throws<NotImplementedException>(() => ediu.GetPatientIDByPrescription(40));
            Assert.Throws<NotImplementedException>(() => ediu.mapDeviceDataSource(DalDeviceDataSource.DreamStation));
        }
    }
}
