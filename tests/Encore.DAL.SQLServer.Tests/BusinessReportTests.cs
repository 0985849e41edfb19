using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Security;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class BusinessReportTests : DatabaseTest
    {
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Seed.People plus: patient 20 (Pat Brown) in office 7 with insurance, a current auto-CPAP prescription, a mask
        /// prescribed 80 days ago (3-month replacement), a humidifier, a modem, a therapy download, CMS and VIC90 results.
        /// </summary>
        public BusinessReportTests()
        {
            Seed.People();
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID) VALUES (7, 1)");
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime) VALUES "
                + "(7, 1, 7, 1, @p0, 'North', @p1), (8, 1, 7, 3, @p2, 'Night Lab', @p1)", Guid.NewGuid(), Today, Guid.NewGuid());
            StandIn.Sql("UPDATE Person SET OfficeID = 7 WHERE PersonID IN (10, 20, 21)");
            StandIn.Sql("INSERT INTO InsuranceProvider (InsuranceProviderID, InsuranceProviderGUID, CompanyID, Name, PlanName, MaskReplacementMonths, MaskReplacementRate) "
                + "VALUES (1, @p0, 1, 'Medicare', 'Part B', 3, '1 per 3 months')", Guid.NewGuid());
            StandIn.Sql("UPDATE Patient SET PrimaryInsuranceProviderID = 1, SleepLabID = 8, GovernmentID = 'G-20' WHERE PatientID = 20");
            StandIn.Sql("INSERT INTO Equipment (EquipmentID, EquipmentGUID, CompanyID, EquipmentTypeID, Description) VALUES (1, @p0, 1, 1, 'Nasal Mask'), (2, @p1, 1, 2, 'Heated Humidifier')",
                Guid.NewGuid(), Guid.NewGuid());
            StandIn.Sql("INSERT INTO Interaction (InteractionID, InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime) VALUES "
                + "(100, @p0, 1, 20, 4, @p3), (101, @p1, 1, 20, 10, @p4), (102, @p2, 1, 20, 9, @p3), (103, @p5, 1, 20, 1, @p6)",
                Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Today.AddDays(-100), Today.AddDays(-80), Guid.NewGuid(), Today.AddDays(-1));
            StandIn.Sql("INSERT INTO Prescription (InteractionID, PatientID, DeviceID, DeviceModel, UnitModeID, EquipmentID, SerialNumber, StartDate, Comment) VALUES "
                + "(100, 20, 2, 'AutoSet', 2, NULL, 'SN-1', @p0, 'first device'), (101, 20, NULL, NULL, NULL, 1, NULL, @p1, NULL), (102, 20, NULL, NULL, NULL, 2, NULL, @p0, NULL)",
                Today.AddDays(-100), Today.AddDays(-80));
            StandIn.Sql("INSERT INTO PatientModem VALUES (20, 'M-20')");
            StandIn.Sql("INSERT INTO PatientSummarizedData (PatientID, Best30StartDate, CMSCompliancePercentage) VALUES (20, @p0, 86.5)", Today.AddDays(-60));
            StandIn.Sql("INSERT INTO ComplianceVIC90 (InteractionID, CompanyID, VIC90Code, StartDate, EndDate, CompliantDays, DaysWithUsage) VALUES (103, 1, 'V1', @p0, @p1, 70, 85)",
                new DateTime(2026, 3, 1), new DateTime(2026, 3, 31));
            StandIn.Sql("INSERT INTO TherapyDay VALUES (20, @p0, 5), (20, @p1, 6), (20, @p2, 8)", new DateTime(2026, 1, 10), new DateTime(2026, 3, 10), new DateTime(2026, 3, 31));
        }

        private static BusinessReportDataAccess Reports(PatientAccessFilter filter = PatientAccessFilter.Open)
        {
            return new BusinessReportDataAccess { Username = "nurse", CompanyID = 1, PatientAccessFilter = filter };
        }

        [Fact]
        public void MaskReplacementListsMasksDueWithinTheDays()
        {
            MaskReplacementDetails mask = Reports().GetMaskReplacementList("nurse", 30).Single();

            Assert.Equal(new[] { "Pat", "Brown", "Nina Nurse", "Medicare", "Part B", "3", "Nasal Mask", "101" },
                new[] { mask.FirstName, mask.LastName, mask.ClinicianName, mask.InsuranceName, mask.PlanName, mask.MaskReplacementMonths, mask.LastMaskPrescriptionMaskType, mask.InteractionID });
            Assert.Equal(Today.AddDays(-80).ToShortDateString(), mask.LastMaskPrescriptionDate);
            Assert.InRange(int.Parse(mask.DaysToExpire), 1, 30);
            Assert.Empty(Reports().GetMaskReplacementList("nurse", 0));
        }

        [Fact]
        public void MaskPastItsReplacementShowsExpired()
        {
            StandIn.Sql("UPDATE Prescription SET StartDate = @p0 WHERE InteractionID = 101", Today.AddMonths(-4));

            Assert.Equal("expired", Reports().GetMaskReplacementList("nurse", 30).Single().DaysToExpire);
        }

        [Fact]
        public void DemographicsListTheCompanysPatients()
        {
            FullDemographicsDetails[] patients = Reports().GetFullDemographicsList("nurse", 1).ToArray();

            Assert.Equal(new[] { "Adams", "Brown" }, patients.Select(p => p.LastName));
            FullDemographicsDetails pat = patients[1];
            Assert.Equal(new[] { "P-20", "G-20", "North", "Nurse", "Doctor", "Night Lab", "Auto CPAP", "AutoSet", "Nasal Mask", "Heated Humidifier", "555-0120" },
                new[] { pat.PatientID, pat.PatientReference, pat.DMEOffice, pat.DMEClinicianLastName, pat.SleepPhysicianLastName, pat.SleepLabName, pat.TherapyMode, pat.TherapyDevice, pat.Mask, pat.Humidifier, pat.HomePhone });
            Assert.Equal(Today.AddDays(-100), pat.TherapyRxDate);
            Assert.Equal(Today.AddDays(-80), pat.MaskRxDate);
            Assert.Equal(InteractionTypes.PTD, pat.LastInteractionType);
            Assert.Equal(Today.AddDays(-1), pat.LastInteractionDate);
        }

        [Fact]
        public void RestrictedUserSeesOnlyAssociatedPatients()
        {
            StandIn.Sql("INSERT INTO UserPatients VALUES (10, 21)");

            Assert.Equal(new[] { "Adams" }, Reports(PatientAccessFilter.Restricted).GetFullDemographicsList("nurse", 1).Select(p => p.LastName));
            Assert.Empty(Reports(PatientAccessFilter.Restricted).GetMaskReplacementList("nurse", 30));
        }

        [Fact]
        public void DispensingReportListsPrescriptionsOfTheOfficesAndTypes()
        {
            EncoreIdentity identity = new EncoreIdentity("nurse") { CompanyId = 1 };

            FullDispensingDetails[] rows = Reports().GetDispensingReportList("1.0", Today.AddDays(-120), Today, new List<int> { 7 }, new List<int> { 4, 10 }, true, identity).ToArray();

            Assert.Equal(new[] { "Prescription", "MaskPrescription" }, rows.Select(r => r.RxType));
            Assert.Equal(new[] { "SN-1", "Auto CPAP", "first device", "M-20", "Night Lab" }, new[] { rows[0].SerialNumber, rows[0].TherapyMode, rows[0].MastComment, rows[0].EncoreID, rows[0].SleepLab });
            Assert.Equal(DeviceType.UndefinedDevice, rows[0].TherapyDeviceType);
            Assert.Equal("UndefinedDevice", rows[0].TherapyDevice);
            Assert.True(rows[0].PatientonModem);
            Assert.Equal("Nasal Mask", rows[1].Mask);
            Assert.Empty(Reports().GetDispensingReportList("1.0", Today.AddDays(-120), Today, new List<int> { 8 }, new List<int> { 4, 10 }, true, identity));
        }

        [Fact]
        public void MedicareReportCarriesTheCmsResults()
        {
            CrossPatientMedicareDetails pat = Reports().GetCrossPatientMedicareList("nurse", 1).Single();

            Assert.Equal(new object[] { "Brown", "Medicare", 86.5, Today.AddDays(-60), "Nasal Mask" },
                new object[] { pat.LastName, pat.PrimaryInsuranceProvider, pat.Best30DaysCompliancePercentage, pat.Best30DaysStart, pat.Mask });
        }

        [Fact]
        public void Vic90ReportCountsTheDaysOfItsPeriod()
        {
            CrossPatientVIC90Details pat = Reports().GetCrossPatientVIC90List(1, new DateTime(2026, 1, 1)).Single();

            Assert.Equal(new object[] { "P-20", "V1", "North", 30, (byte?)70, (byte?)85, (float?)7f, (float?)(float)(19.0 / 3), null },
                new object[] { pat.PatientID, pat.VIC90Code, pat.PatientOffice, pat.TotalNumberOfDays, pat.CompliantDaysIn90DayPeriod, pat.DaysWithUsageIn90DayPeriod,
                    pat.AverageTherapyHoursPerDayOverLast30, pat.AverageTherapyHoursPerDayOverLast90, pat.Best30StartDate });
            Assert.Empty(Reports().GetCrossPatientVIC90List(1, new DateTime(2026, 4, 1)));
        }

        [Fact]
        public void UserReportAndClinicianList()
        {
            StandIn.Sql("INSERT INTO PersonRole VALUES (10, 1)");
            StandIn.Sql("INSERT INTO UserPatients VALUES (10, 20), (10, 21)");
            StandIn.Sql("INSERT INTO LoginHistory (UserID, Username, LoginDate) VALUES (10, 'nurse', @p0)", Today.AddHours(8));

            UserManagementDetails user = Reports().GetUserManagementReportList("nurse").Single();
            Tuple<int, string, string> clinician = Reports().GetClinicians("nurse").Single();

            Assert.Equal(new object[] { "nurse", "Nina", "North", "Yes", "Open", "Clinician", 2, Today.AddHours(8) },
                new object[] { user.UserName, user.FirstName, user.OfficeName, user.Active, user.UserAccessFilter, user.Description, user.AssignedPatients, user.LastLogIn });
            Assert.Equal(Tuple.Create(10, "Nina", "Nurse"), clinician);
        }
    }
}
