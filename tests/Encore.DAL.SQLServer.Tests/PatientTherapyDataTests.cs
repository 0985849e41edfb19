/*
 * Tests PatientTherapyDataDataAccess: excluded days, available downloads, compliance figures from
 * TherapyDayAggregate rows, usage time from DeviceSessions, summary scores, and the compliance
 * VIC, VIC90 and phone-in interaction records. Day1 anchors every test date. UsageDays writes one
 * aggregate row per argument, in seconds of usage, on consecutive days from Day1. TherapyDownloads
 * helpers build and save downloads that the download and reassignment tests then query. Dal()
 * returns a new access object as "nurse" in company 1, and event tests collect published objects
 * with a handler removed in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DAL.SQLServer.PatientTherapyData;
using Encore.DataContainers;
using Encore.Exception;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PatientTherapyDataTests : DatabaseTest
    {
        private static readonly DateTime Day1 = new DateTime(2026, 3, 2);

        public PatientTherapyDataTests()
        {
            Seed.People();
        }

        private static PatientTherapyDataDataAccess Dal()
        {
            return new PatientTherapyDataDataAccess { Username = "nurse", CompanyID = 1 };
        }

        /// <summary>
        /// With arguments 18000, 3600, 0 and 14400, the rows are Day1 = 5 h, Day1+1 = 1 h, Day1+2 =
        /// 0 h and Day1+3 = 4 h.
        /// </summary>
        private static void UsageDays(params int[] usageSeconds)
        {
            for (int i = 0; i < usageSeconds.Length; i++)
            {
                StandIn.Sql("INSERT INTO TherapyDayAggregate (PatientID, DayStorageDate, Usage) VALUES (@p0, @p1, @p2)", Seed.PatientID, Day1.AddDays(i), usageSeconds[i]);
            }
        }

        [Fact]
        public void ExcludedDaysAreAddedListedAndRemoved()
        {
            PatientTherapyDataDataAccess dal = Dal();

            // The time of day is dropped. Excluding Day1 at hour 15 stores Day1. Including Day1+3
            // at hour 8 removes the exclusion made at Day1+3 midnight, so only Day1 is listed.
            dal.ExcludeDay(Seed.PatientID, Day1.AddHours(15));
            dal.ExcludeDay(Seed.PatientID, Day1.AddDays(3));
            dal.IncludeDay(Seed.PatientID, Day1.AddDays(3).AddHours(8));

            Assert.Equal(new[] { Day1 }, dal.GetInactiveDaysByPatient(Seed.PatientID));
        }

        [Fact]
        public void DownloadsWaveformDaysAndOximetryAreListed()
        {
            StandIn.Sql("INSERT INTO DeviceModel (DeviceID, UnitModel) VALUES (7, 'DS500')");
            // Save returns the interaction ID, which is later matched against the listed therapy
            // data.
            int id = TherapyDownloads.Save(TherapyDownloads.Download(TherapyDownloads.Channel(PeriodicChannelTypes.Flow, 1f)));
            // The session starts at the download's Start time, and its date is the only waveform
            // day reported.
            StandIn.Sql("INSERT INTO DeviceSessions (CompanyID, PatientID, StartTime, EndTime, AppSessionID, CompressionTypeID) VALUES (1, @p0, @p1, @p2, 3000000001, 2)",
                Seed.PatientID, TherapyDownloads.Start, TherapyDownloads.Start.AddHours(8));
            PatientTherapyDataDataAccess dal = Dal();

            TherapyData data = dal.GetAvailableTherapyData(Seed.PatientID).Single();
            // Oximetry is checked before a second download with channel type 4 is saved: false
            // before and true after.
            bool oximetryBefore = dal.IsOximetryDataAvailable(Seed.PatientID);
            TherapyDownloads.Save(TherapyDownloads.Download(TherapyDownloads.Channel((PeriodicChannelTypes)4, 97f)));

            Assert.Equal(id, data.InteractionID);
            Assert.Equal((int)DalTransportTypes.Network, data.DownloadSourceID);
            Assert.Equal(TherapyDownloads.Start, data.FirstSessionTime);
            Assert.Equal("7", data.UnitModel);
            Assert.Equal("Auto CPAP", data.UnitModeDescription);
            Assert.False(data.Suspect);
            Assert.Equal(new[] { TherapyDownloads.Start.Date }, dal.GetWaveFormDataDaysByPatient(Seed.PatientID));
            Assert.False(oximetryBefore);
            Assert.True(dal.IsOximetryDataAvailable(Seed.PatientID));
        }

        [Fact]
        public void ComplianceStatisticsComeFromTheStoredDays()
        {
            UsageDays(18000, 3600, 0, 14400);
            PatientTherapyDataDataAccess dal = Dal();

            PatientCompliance compliance = dal.GetPatientCompliance(Seed.PatientID);
            DateTime? firstModemCall, lastModemCall, firstTherapy, lastTherapy;
            dal.GetPatientTherapyDataEndPoints(Seed.PatientID, out firstModemCall, out lastModemCall, out firstTherapy, out lastTherapy);

            // Four days in range give 10 hours in total (5+1+0+4) and an average of 2.5 hours. Two
            // of the four days reach 4 hours, which gives 50 percent. The zero-usage day still
            // counts in the range.
            Assert.Equal(4, compliance.DateRangeInclusive);
            Assert.Equal(10, compliance.TotalHoursUsed);
            Assert.Equal(2.5, compliance.AverageHoursUsed);
            Assert.Equal(50, compliance.CompliancePercentage);
            Assert.Equal(Day1.AddDays(3), compliance.UsageAsOfDate);
            Assert.Equal(Day1.AddDays(3), dal.GetLastComplianceDate(Seed.PatientID));
            Assert.Equal(Day1, dal.GetFirstComplianceDateByPatient(Seed.PatientID));
            Assert.Equal(Day1, dal.GetFirstUsageDateByPatient(Seed.PatientID));
            // No modem call was stored, so that endpoint is null, while the therapy endpoints come
            // from the first and last aggregate days.
            Assert.Null(firstModemCall);
            Assert.Equal(Day1, firstTherapy);
            Assert.Equal(Day1.AddDays(3), lastTherapy);
        }

        [Fact]
        public void InactiveDaysAreLeftOutOfCompliance()
        {
            UsageDays(18000, 3600, 0, 14400);
            PatientTherapyDataDataAccess dal = Dal();
            // Excluding Day1+1 takes its 1 hour out, for a total of 9, while the percentage stays
            // at 50.
            dal.ExcludeDay(Seed.PatientID, Day1.AddDays(1));

            PatientCompliance compliance = dal.GetPatientCompliance(Seed.PatientID);

            Assert.Equal(9, compliance.TotalHoursUsed);
            Assert.Equal(50, compliance.CompliancePercentage);
        }

        [Fact]
        public void WithoutUsageNoDatesComeBack()
        {
            PatientTherapyDataDataAccess dal = Dal();

            PatientCompliance compliance = dal.GetPatientCompliance(Seed.PatientID);

            // Without aggregate rows, UsageAsOfDate stays at default(DateTime), the date lookups
            // return null and usage time is zero.
            Assert.Equal(default(DateTime), compliance.UsageAsOfDate);
            Assert.Null(dal.GetLastComplianceDate(Seed.PatientID));
            Assert.Null(dal.GetFirstComplianceDateByPatient(Seed.PatientID));
            Assert.Equal(TimeSpan.Zero, dal.GetUsageTime(Seed.PatientID));
        }

        [Fact]
        public void UsageTimeIsTheSessionsDurationOrTheirWholeDays()
        {
            // The sessions run from hour 23 to 30 (7 h) and from hour 49 to 50 (1 h). GetUsageTime
            // sums them to 8 hours, and the sleep-zone variant with arguments 4 and 0 reports two
            // whole days instead.
            StandIn.Sql("INSERT INTO DeviceSessions (PatientID, StartTime, EndTime, AppSessionID, CompressionTypeID) VALUES (@p0, @p1, @p2, 1, 2), (@p0, @p3, @p4, 2, 2)",
                Seed.PatientID, Day1.AddHours(23), Day1.AddHours(30), Day1.AddHours(49), Day1.AddHours(50));
            PatientTherapyDataDataAccess dal = Dal();

            Assert.Equal(TimeSpan.FromHours(8), dal.GetUsageTime(Seed.PatientID));
            Assert.Equal(TimeSpan.FromDays(2), dal.GetUsageTimeWithSleepZone(Seed.PatientID, 4, 0));
        }

        [Fact]
        public void ScoresAndTheBest30DayPeriodAreStored()
        {
            PatientTherapyDataDataAccess dal = Dal();
            // The CMS test is required before any scores are stored and no longer required after
            // these updates.
            bool requiredBefore = dal.IsCMSComplianceTestRequired(Seed.PatientID);

            dal.UpdateUsageScore(Seed.PatientID, 80, 24, "nurse");
            dal.UpdateQuickAndUsageScores(Seed.PatientID, 90, 27, 75, "nurse");
            // The call with the extra trailing argument 2 leaves this patient's row at 90 27 75,
            // as the concatenated read below shows.
            dal.UpdateQuickAndUsageScores(Seed.PatientID, 10, 1, 1, "nurse", 2);
            dal.UpdateBest30DayPeriod(Seed.PatientID, Day1, Day1.AddDays(29), 73.3f);
            dal.UpdateAllPatientSummarizedData(Seed.PatientID);

            Assert.True(requiredBefore);
            Assert.False(dal.IsCMSComplianceTestRequired(Seed.PatientID));
            // The three columns are joined into one string so one assert checks the last stored
            // usage percentage, usage days and quick score.
            Assert.Equal("90 27 75", StandIn.Sql("SELECT UsagePercentage || ' ' || UsageDays || ' ' || QuickScore FROM PatientSummarizedData WHERE PatientID = @p0", Seed.PatientID));
            Assert.Equal(Day1.AddDays(29), StandIn.Sql("SELECT Best30EndDate FROM PatientSummarizedData WHERE PatientID = @p0", Seed.PatientID));
        }

        [Fact]
        public void ComplianceVICIsInsertedReadBackAndAltered()
        {
            PatientTherapyDataDataAccess dal = Dal();
            ComplianceVICInteractionData vic = new ComplianceVICInteractionData
            {
                PatientID = Seed.PatientID, InteractionType = InteractionTypes.ComplianceVICType, InteractionTime = Day1, DaysMoreThan4Hours = 22, Checkcode = "A1B2",
                ProvidedBy = "patient", RecordedBy = "nurse", StartDateFromDevice = Day1.AddDays(-30), CreatedByPersonID = Seed.NurseID
            };

            // The insert writes a positive InteractionID and a non-empty InteractionGUID back onto
            // vic, and the following reads use them.
            dal.InsertComplianceVICData(vic, "");
            ComplianceVICInteractionData byPatient = dal.GetComplianceVICDataByPatient(Seed.PatientID);
            vic.DaysMoreThan4Hours = 25;
            // The details are rewritten for the existing interaction, so the read by interaction
            // sees 25 while the earlier read by patient kept 22.
            dal.InsertComplianceVICDetails(vic, 1, "nurse");
            ComplianceVICInteractionData byInteraction = dal.GetComplianceVICDataByInteraction(vic.InteractionID);

            Assert.True(vic.InteractionID > 0);
            Assert.NotEqual(Guid.Empty, vic.InteractionGUID);
            Assert.Equal(vic.InteractionID, byPatient.InteractionID);
            Assert.Equal(new[] { "A1B2", "patient", "nurse" }, new[] { byPatient.Checkcode, byPatient.ProvidedBy, byPatient.RecordedBy });
            Assert.Equal(22, byPatient.DaysMoreThan4Hours);
            Assert.Equal(Day1.AddDays(-30), byPatient.StartDateFromDevice);
            Assert.Equal(Seed.NurseID, byPatient.CreatedByPersonID);
            Assert.False(byPatient.IsNew || byPatient.IsDirty);
            Assert.Equal(25, byInteraction.DaysMoreThan4Hours);
            // An unknown interaction ID returns an object whose InteractionID is 0, not null.
            Assert.Equal(0, dal.GetComplianceVICDataByInteraction(vic.InteractionID + 50).InteractionID);
        }

        [Fact]
        public void ComplianceVIC90IsInsertedAndReadWithThePreviousOne()
        {
            PatientTherapyDataDataAccess dal = Dal();
            ComplianceVIC90InteractionData older = new ComplianceVIC90InteractionData
            {
                PatientID = Seed.PatientID, InteractionTime = Day1, VIC90Code = "OLD", StartDate = Day1.AddDays(-90), EndDate = Day1, AverageTherapyHoursPerDay = 5.25
            };
            ComplianceVIC90InteractionData latest = new ComplianceVIC90InteractionData
            {
                PatientID = Seed.PatientID, InteractionTime = Day1.AddDays(30), VIC90Code = "NEW", StartDate = Day1.AddDays(-60), EndDate = Day1.AddDays(30),
                CompliantDaysIn90DayPeriod = 70, DaysWithUsageIn90DayPeriod = 80, Best30StartDate = Day1, Best30EndDate = Day1.AddDays(29),
                CompliantDaysIn30DayPeriod = 25, AverageTherapyHoursPerDay = 6.5, AverageCode = true, NinetyDayRangeAchieved = true, ProvidedBy = "device"
            };

            // The older record is inserted without a username and the newer one with "nurse". The
            // current-and-previous list returns them newest first.
            dal.InsertComplianceVIC90Data(older);
            dal.InsertComplianceVIC90Data(latest, "nurse");
            ComplianceVIC90InteractionData read = dal.GetComplianceVIC90DataLatestByPatient(Seed.PatientID);
            IList<ComplianceVIC90InteractionData> both = dal.GetComplianceVIC90DataCurrentAndPreviousByInteraction(Seed.PatientID, latest.InteractionID);

            Assert.Equal(latest.InteractionID, read.InteractionID);
            Assert.Equal("NEW", read.VIC90Code);
            Assert.Equal((byte?)70, read.CompliantDaysIn90DayPeriod);
            Assert.Equal((byte?)25, read.CompliantDaysIn30DayPeriod);
            Assert.Equal(Day1.AddDays(29), read.Best30EndDate);
            Assert.Equal(6.5, read.AverageTherapyHoursPerDay);
            Assert.True(read.AverageCode && read.NinetyDayRangeAchieved);
            Assert.Equal("device", read.ProvidedBy);
            Assert.Equal(new[] { "NEW", "OLD" }, both.Select(v => v.VIC90Code));
            // Fields left unset on the older record read back as null, not as zero or a default
            // date.
            Assert.Null(dal.GetComplianceVIC90DataByInteraction(older.InteractionID).CompliantDaysIn90DayPeriod);
            Assert.Null(dal.GetComplianceVIC90DataByInteraction(older.InteractionID).Best30StartDate);
        }

        [Fact]
        public void PhoneInComplianceIsInsertedReadBackAndAltered()
        {
            PatientTherapyDataDataAccess dal = Dal();
            PhoneInComplianceInteractionData phoneIn = new PhoneInComplianceInteractionData
            {
                PatientID = Seed.PatientID, InteractionTime = Day1, TotalTherapyHours = 410.5, TotalSessions4Hours = 60, Checksum = 4321, HumidifierSetting = 3,
                TotalBlowerHours = 420, TherapyStartDate = Day1.AddDays(-90), SessionsMoreThan4HoursIn7Days = 6, SessionsMoreThan4HoursIn30Days = 25,
                TherapyHours7DayAverage = 6.5, TherapyHours30DayAverage = 6.1, LastUpdateTime = DateTime.MinValue
            };

            dal.InsertPhoneInData(phoneIn);
            PhoneInComplianceInteractionData read = dal.GetPhoneInData(Seed.PatientID);
            phoneIn.TotalTherapyHours = 415;
            // Rewriting the details changes TotalTherapyHours on the same interaction, and the
            // record read back is not marked new.
            dal.InsertPhoneInDataDetails(phoneIn, 1, "nurse");
            PhoneInComplianceInteractionData altered = dal.GetPhoneInDataByInteraction(phoneIn.InteractionID);

            Assert.NotEqual(Guid.Empty, phoneIn.InteractionGUID);
            Assert.Equal(phoneIn.InteractionID, read.InteractionID);
            Assert.Equal(410.5, read.TotalTherapyHours);
            Assert.Equal(4321, read.Checksum);
            Assert.Equal(6, read.SessionsMoreThan4HoursIn7Days);
            Assert.Equal(25, read.SessionsMoreThan4HoursIn30Days);
            Assert.Equal(6.1, read.TherapyHours30DayAverage);
            Assert.Equal(415, altered.TotalTherapyHours);
            Assert.False(altered.IsNew);
        }

        [Fact]
        public void PhoneInWithoutChecksumKeepsTheDefault()
        {
            PatientTherapyDataDataAccess dal = Dal();
            dal.InsertPhoneInData(new PhoneInComplianceInteractionData { PatientID = Seed.PatientID, InteractionTime = Day1, TherapyStartDate = Day1 });
            // The checksum is cleared in the table after the insert so the read meets a NULL
            // column. It comes back as 0.
            StandIn.Sql("UPDATE PhoneInCompliance SET Checksum = NULL");

            PhoneInComplianceInteractionData read = dal.GetPhoneInData(Seed.PatientID);

            Assert.Equal(0, read.Checksum);
            Assert.Equal(Seed.PatientID, read.PatientID);
        }

        [Fact]
        public void DownloadImportStatusAndSuspectFlagsAreReset()
        {
            int id = TherapyDownloads.Save(TherapyDownloads.Download());
            UsageDays(18000, 18000);
            StandIn.Sql("UPDATE TherapyDayAggregate SET Suspect = 1");
            StandIn.Sql("UPDATE Download SET Suspect = 1");
            PatientTherapyDataDataAccess dal = Dal();
            // The download does not count as complete until PSTDDataAccess.UpdateDownload has run
            // for it.
            bool before = dal.IsPatientTherapyInteractionComplete(id);

            new PSTDDataAccess().UpdateDownload(id, Seed.PatientID, null);
            // The range reset covers only Day1+1, so one of the two suspect days stays flagged.
            // ResetSuspects then clears every day and the download's own flag.
            dal.ResetSuspectsByDateRange(Seed.PatientID, Day1.AddDays(1), Day1.AddDays(1));
            long suspectDays = Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM TherapyDayAggregate WHERE Suspect = 1"));
            dal.ResetSuspects(Seed.PatientID);

            Assert.False(before);
            Assert.True(dal.IsPatientTherapyInteractionComplete(id));
            Assert.Equal(1L, suspectDays);
            Assert.Equal(0L, Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM TherapyDayAggregate WHERE Suspect = 1")));
            Assert.False((bool)StandIn.Sql("SELECT Suspect FROM Download WHERE InteractionID = @p0", id));
        }

        [Fact]
        public void ReassignedDownloadMovesAndPublishesTherapyDataReceived()
        {
            int id = TherapyDownloads.Save(TherapyDownloads.Download());
            List<object> events = new List<object>();
            Action<object> handler = events.Add;
            FrameworkEventPublisher.Subscribe(handler);
            try
            {
                // Arguments are the receiving patient, then the current owner, then the
                // interaction. Exactly one TherapyDataReceivedEvent must be published, carrying
                // the interaction GUID and the receiving patient's GUID.
                Dal().ReassignPatientDownloadCompliance(Seed.OtherPatientID, Seed.PatientID, id);
            }
            finally
            {
                FrameworkEventPublisher.Unsubscribe(handler);
            }

            TherapyDataReceivedEvent received = (TherapyDataReceivedEvent)events.Single();
            // GetInteractionById returns a pair whose Key is the interaction GUID and whose Value
            // is the owning patient ID.
            Assert.Equal(new PTDDataAccess().GetInteractionById(id).Key, received.InteractionGuid);
            Assert.Equal(new PatientDataAccess().GetPatientGUIDByID(Seed.OtherPatientID), received.PatientGuid);
            Assert.Equal(Seed.OtherPatientID, new PTDDataAccess().GetInteractionById(id).Value);
        }

        [Fact]
        public void ReassigningAnotherPatientsDownloadFails()
        {
            int id = TherapyDownloads.Save(TherapyDownloads.Download());

            // The owner given is not the download's real owner, so the call throws a
            // DataAccessException that wraps another DataAccessException, and the download stays
            // with its original patient.
            DataAccessException error = Assert.Throws<DataAccessException>(() => Dal().ReassignPatientDownloadCompliance(Seed.PatientID, Seed.OtherPatientID, id));

            Assert.IsType<DataAccessException>(error.InnerException);
            Assert.Equal(Seed.PatientID, new PTDDataAccess().GetInteractionById(id).Value);
        }
    }
}
