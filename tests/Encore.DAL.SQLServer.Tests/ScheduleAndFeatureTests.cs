/*
 * Tests two data access classes against a database that each test starts empty and seeds with raw
 * SQL. The upload schedule data access is fetched from the DI container by name. Its tests cover
 * granting a reservation, recording its use, and the empty result when no timeslot exists. The
 * FeatureSetDataAccess tests cover enabling and disabling company features and assigning a
 * company's feature set.
 */
using System;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DI;
using RI.Encore.Web.Containers.ScheduleMgmt;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class ScheduleAndFeatureTests : DatabaseTest
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 14);

        [Fact]
        public void ReservationIsGrantedFromTheFirstFreeSlotThenUsed()
        {
            // Slot 3's last column is 0, and slots 4 and 5 have 2. The grant asserted below is
            // slot 4, the first seeded slot with a non-zero value.
            StandIn.Sql("INSERT INTO UploadTimeslot VALUES (3, @p0, 0), (4, @p0, 2), (5, @p0, 2)", Day);
            IUploadScheduleManagerDataAccess schedule = (IUploadScheduleManagerDataAccess)DIContext.GetObject("UploadScheduleManagerDataAccess");

            int slot;
            DateTime slotDate;
            schedule.FindReservationSlot("client-1", true, 3, Day, out slot, out slotDate);
            // This check runs between granting and using the slot. While the reservation is
            // granted but unused, it returns true. After RecordReservationUsage, the same call at
            // the end returns false.
            Assert.True(schedule.HasHighPriorityJobsToDo(5, "machine"));
            schedule.RecordReservationUsage("client-1", slot, 1, slotDate, Day.AddHours(1), 2048);

            Assert.Equal(4, slot);
            Assert.Equal(Day, slotDate);
            ClientScheduledReservations.Reservation reservation = schedule.GetClientReservations("client-1", Day).Reservations.Single();
            // Expects timeslot 4 with one unit granted and one used, matching the quantity 1
            // recorded above.
            Assert.Equal(new[] { 4, 1, 1 }, new[] { reservation.Timeslot, reservation.QuantityGranted, reservation.QuantityUsed });
            Assert.False(schedule.HasHighPriorityJobsToDo(5, "machine"));
        }

        [Fact]
        public void NoFreeSlotFindsNoSlot()
        {
            IUploadScheduleManagerDataAccess schedule = (IUploadScheduleManagerDataAccess)DIContext.GetObject("UploadScheduleManagerDataAccess");

            int slot;
            DateTime slotDate;
            // With no UploadTimeslot rows seeded, the out values fall back to 0 and
            // DateTime.MinValue.
            schedule.FindReservationSlot("client-1", false, 1, Day, out slot, out slotDate);

            Assert.Equal(0, slot);
            Assert.Equal(DateTime.MinValue, slotDate);
        }

        [Fact]
        public void CompanyFeaturesAreEnabledListedAndDisabled()
        {
            StandIn.Sql("INSERT INTO Feature (FeatureTag) VALUES ('Reminders'), ('Export')");
            FeatureSetDataAccess features = new FeatureSetDataAccess();

            features.EnableCompanyFeature(9, "Reminders");
            features.EnableCompanyFeature(9, "Export");
            features.DisableCompanyFeature(9, "Reminders");

            DALFeature feature = features.GetCompanyFeatures(9).Single();
            Assert.Equal("Export", feature.Tag);
            // Export is the second Feature row seeded, and the test expects its ID to be 2.
            Assert.Equal(2, feature.ID);
            // Company 10 never had a feature enabled, so it gets an empty list rather than null.
            Assert.Empty(features.GetCompanyFeatures(10));
        }

        [Fact]
        public void CompanyFeatureSetAndItsLpprFlag()
        {
            StandIn.Sql("INSERT INTO FeatureSet VALUES (1, 'Standard', 0), (2, 'LPPR', 1)");
            FeatureSetDataAccess features = new FeatureSetDataAccess();

            features.SetCompanyFeatureSet(9, 1);
            // The second call replaces the first. The read below returns set 2, whose last column
            // was seeded as 1 and reads back as IsLPPR.
            features.SetCompanyFeatureSet(9, 2);
            DALFeatureSet set = features.GetCompanyFeatureSet(9);

            Assert.Equal(new[] { "Standard", "LPPR" }, features.GetFeatureSets().Select(s => s.Name));
            Assert.Equal(2, set.ID);
            Assert.Equal("LPPR", set.Name);
            Assert.True(set.IsLPPR);
            Assert.True(features.CompanyIsLPPR(9));
            Assert.False(features.CompanyIsLPPR(10));
            // A company with no feature set yields an object with ID 0, not null.
            Assert.Equal(0, features.GetCompanyFeatureSet(10).ID);
        }
    }
}
