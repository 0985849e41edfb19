/*
 * Tests PSTDDataAccess for one patient: saving and loading summarized therapy sessions, days and
 * health stats, plus suspect marking, deletion and day end point lookups. Each test starts from a
 * reset database with the people from Seed.People. Summaries builds two sessions and two days
 * starting at Day1, and Stats builds one health stats entry per date given. Some checks query
 * TherapyDayAggregate and Download directly, to see columns the loaders do not return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.SQLServer.PatientTherapyData;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V4;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V6;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class SummarizedTherapyTests : DatabaseTest
    {
        private static readonly DateTime Day1 = new DateTime(2026, 3, 2);

        public SummarizedTherapyTests()
        {
            // Runs after DatabaseTest's constructor has reset the database, so the people land in
            // a fresh database.
            Seed.People();
        }

        private static PatientSummarizedTherapyData Summaries()
        {
            PatientSummarizedTherapyData pstd = new PatientSummarizedTherapyData();
            // The first session starts at 22:00 on Day1 and ends at 06:00 the next day. The second
            // runs from 22:00 to 23:00 on the next day. The IDs exceed int.MaxValue, so the load
            // checks that the unsigned value round-trips.
            pstd.AddSummarizedSession(new SummarizedSessionV4 { Information = new SessionInfoV6 { SessionID = 3000000001, StartTime = Day1.AddHours(22), EndTime = Day1.AddHours(30), TherapyMode = TherapyModes.AutoCPAP } });
            pstd.AddSummarizedSession(new SummarizedSessionV4 { Information = new SessionInfoV6 { SessionID = 3000000002, StartTime = Day1.AddHours(46), EndTime = Day1.AddHours(47) } });
            // These counts and durations are asserted back field by field after the load, and the
            // 12-hour TimeSpan returns as StartOfDay.
            pstd.AddSummarizedDay(new SummarizedDay(Day1, TimeSpan.FromHours(12), -5)
            {
                BlowerTimeDuration = 29000, ConnectTimeDuration = 28800, ObstructiveApneaCount = 20, HypopneaCount = 10, ClearAirwayApneaCount = 8,
                LargeLeakSeconds = 60, AverageLeak = 24.5f, AverageCPAP = 9.5f, NinetyPctCPAP = 11f
            });
            pstd.AddSummarizedDay(new SummarizedDay(Day1.AddDays(1), TimeSpan.FromHours(12), -5) { ConnectTimeDuration = 0 });
            return pstd;
        }

        private static SortedList<DateTime, HealthStats> Stats(params DateTime[] days)
        {
            SortedList<DateTime, HealthStats> stats = new SortedList<DateTime, HealthStats>();
            foreach (DateTime day in days)
            {
                HealthStatsV3 dayStats = new HealthStatsV3 { Date = day };
                // Each entry's four-hour statistic is set to the day of the month, so the
                // read-back for March 2 expects 2.
                dayStats.Stats[HealthNotificationStatistics.GreaterThanOrEqualFourHours] = day.Day;
                stats.Add(day, dayStats);
            }

            return stats;
        }

        [Fact]
        public void SummarizedSessionsAndDaysAreSavedAndLoadedForADateRange()
        {
            // The download is saved first, so the returned date ranges can be checked against its
            // InteractionID.
            int download = TherapyDownloads.Save(TherapyDownloads.Download());
            PSTDDataAccess dal = new PSTDDataAccess();

            bool saved = dal.Save(Seed.PatientID, Summaries(), Stats(Day1));
            PatientSummarizedTherapyData pstd;
            IList<DownloadDateRange> ranges;
            // The 12 and -5 match the TimeSpan hours and the value the days were built with.
            bool loaded = dal.LoadByDateRange(Seed.PatientID, Day1, Day1.AddDays(1), 12, -5, out pstd, out ranges);

            Assert.True(saved);
            Assert.True(loaded);
            SummarizedSession session = pstd.SummarizedSessions[Day1.AddHours(22)];
            Assert.Equal(3000000001u, session.Information.SessionID);
            Assert.Equal(Day1.AddHours(30), session.Information.EndTime);
            Assert.Equal(TherapyModes.AutoCPAP, ((SessionInfoV6)session.Information).TherapyMode);
            Assert.Equal(2, pstd.SummarizedSessions.Count);
            SummarizedDay day = pstd.SummarizedDays[Day1];
            Assert.Equal(new[] { 29000, 28800, 20, 10, 8 }, new[] { day.BlowerTimeDuration, day.ConnectTimeDuration, day.ObstructiveApneaCount, day.HypopneaCount, day.ClearAirwayApneaCount });
            Assert.Equal(24.5f, day.AverageLeak);
            Assert.Equal(TimeSpan.FromHours(12), day.StartOfDay);
            // The second day was built with ConnectTimeDuration 0 and no blower time, and it comes
            // back with BlowerTimeDuration -1.
            Assert.Equal(-1, pstd.SummarizedDays[Day1.AddDays(1)].BlowerTimeDuration);
            Assert.Equal(download, ranges.Single().InteractionID);
            // Usage in the aggregate row equals the day's ConnectTimeDuration of 28800, not its
            // BlowerTimeDuration of 29000.
            Assert.Equal(28800L, Convert.ToInt64(StandIn.Sql("SELECT Usage FROM TherapyDayAggregate WHERE PatientID = @p0 AND DayStorageDate = @p1", Seed.PatientID, Day1)));
            Assert.Equal(4.8, Convert.ToDouble(StandIn.Sql("SELECT AHI FROM TherapyDayAggregate WHERE PatientID = @p0 AND DayStorageDate = @p1", Seed.PatientID, Day1)), 3);
        }

        [Fact]
        public void HealthStatsAreReadBackAndDaysWithoutStatsReported()
        {
            PSTDDataAccess dal = new PSTDDataAccess();
            // This Save overload gets no stats, so only InsertHealthStats below writes the Day1
            // entry.
            dal.Save(Seed.PatientID, Summaries());

            bool inserted = dal.InsertHealthStats(Seed.PatientID, Stats(Day1));
            HashSet<DateTime> missing;
            SortedList<DateTime, HealthStats> read = dal.GetHealthStatsForDateRange(Seed.PatientID, Day1, Day1.AddDays(1), out missing);

            Assert.True(inserted);
            Assert.Equal(2d, ((HealthStatsV3)read[Day1]).Stats[HealthNotificationStatistics.GreaterThanOrEqualFourHours]);
            // The range covers Day1 and the next day. Only the next day has no stats, so it alone
            // is reported missing.
            Assert.Equal(new[] { Day1.AddDays(1) }, missing);
        }

        [Fact]
        public void SummariesAndAggregatesAreDeletedByPatient()
        {
            PSTDDataAccess dal = new PSTDDataAccess();
            dal.Save(Seed.PatientID, Summaries());
            dal.Save(Seed.OtherPatientID, Summaries());

            dal.DeletePSTDByPatient(Seed.PatientID);
            // Counted between the two deletes: after DeletePSTDByPatient the patient's two
            // aggregate rows remain, and DeleteAggregateDastaByPatient then removes them.
            long aggregatesLeft = Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM TherapyDayAggregate WHERE PatientID = @p0", Seed.PatientID));
            dal.DeleteAggregateDastaByPatient(Seed.PatientID);
            PatientSummarizedTherapyData pstd, other;
            IList<DownloadDateRange> ranges;
            dal.LoadByDateRange(Seed.PatientID, Day1, Day1.AddDays(1), 12, 0, out pstd, out ranges);
            dal.LoadByDateRange(Seed.OtherPatientID, Day1, Day1.AddDays(1), 12, 0, out other, out ranges);

            Assert.Empty(pstd.SummarizedSessions);
            Assert.Empty(pstd.SummarizedDays);
            Assert.Equal(2L, aggregatesLeft);
            Assert.Equal(0L, Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM TherapyDayAggregate WHERE PatientID = @p0", Seed.PatientID)));
            // The other patient's two days survive both deletes.
            Assert.Equal(2, other.SummarizedDays.Count);
        }

        [Fact]
        public void SuspectDownloadsDaysAndSessionsAreMarkedAndLeftOutOfLoads()
        {
            int download = TherapyDownloads.Save(TherapyDownloads.Download());
            PSTDDataAccess dal = new PSTDDataAccess();
            PatientSummarizedTherapyData pstd = Summaries();
            dal.Save(Seed.PatientID, pstd);
            // Day1 is suspect, as is Values[1], the later session in start-time order (22:00 on
            // the next day). No download is suspect.
            SuspectTherapyData suspect = new SuspectTherapyData
            {
                SuspectDownloads = new List<int>(),
                SuspectDays = new List<DateTime> { Day1 },
                SuspectSessions = new List<SessionInfo> { pstd.SummarizedSessions.Values[1].Information }
            };

            bool updated = dal.UpdateSuspectData(download, Seed.PatientID, 1, suspect, pstd);
            // UnitModes.CPAP is cast to short, and the Download row is then expected to hold
            // LastUnitModeID 1.
            bool downloadUpdated = dal.UpdateDownload(download, Seed.PatientID, (short)UnitModes.CPAP);
            PatientSummarizedTherapyData withoutSuspects, withSuspects;
            IList<DownloadDateRange> ranges;
            dal.LoadByDateRange(Seed.PatientID, Day1, Day1.AddDays(1), 12, 0, out withoutSuspects, out ranges);
            // The trailing true includes suspect data. Without it, only the next day and the first
            // session load; with it, both days come back.
            dal.LoadByDateRange(Seed.PatientID, Day1, Day1.AddDays(1), 12, 0, out withSuspects, out ranges, true);

            Assert.True(updated);
            Assert.True(downloadUpdated);
            Assert.Equal(new[] { Day1.AddDays(1) }, withoutSuspects.SummarizedDays.Keys);
            Assert.Equal(new[] { Day1.AddHours(22) }, withoutSuspects.SummarizedSessions.Keys);
            Assert.Equal(2, withSuspects.SummarizedDays.Count);
            Assert.True((bool)StandIn.Sql("SELECT Suspect FROM TherapyDayAggregate WHERE DayStorageDate = @p0", Day1));
            Assert.Equal(1L, Convert.ToInt64(StandIn.Sql("SELECT LastUnitModeID FROM Download WHERE InteractionID = @p0", download)));
        }

        [Fact]
        public void NullSuspectListBesideOthersCountsAsEmpty()
        {
            int download = TherapyDownloads.Save(TherapyDownloads.Download());
            PSTDDataAccess dal = new PSTDDataAccess();
            PatientSummarizedTherapyData pstd = Summaries();
            dal.Save(Seed.PatientID, pstd);

            // SuspectSessions is left null while downloads and days are set. The update still
            // succeeds and marks both the download and Day1 as suspect.
            bool updated = dal.UpdateSuspectData(download, Seed.PatientID, 1, new SuspectTherapyData { SuspectDownloads = new List<int> { download }, SuspectDays = new List<DateTime> { Day1 } }, pstd);

            Assert.True(updated);
            Assert.True((bool)StandIn.Sql("SELECT Suspect FROM Download WHERE InteractionID = @p0", download));
            Assert.True((bool)StandIn.Sql("SELECT Suspect FROM TherapyDayAggregate WHERE DayStorageDate = @p0", Day1));
        }

        [Fact]
        public void TherapyDayEndPointsAndLastDayOfUsageComeFromTheStoredDays()
        {
            PSTDDataAccess dal = new PSTDDataAccess();
            DateTime start, end;
            bool outOfRange;
            // Before anything is saved for the patient, Day1 is reported as out of range. The last
            // day of usage is then null from the nullable overload and DateTime.MinValue from the
            // other.
            dal.GetTherapyDayEndPoints(Seed.PatientID, Day1, Day1, 3, out start, out end, out outOfRange);
            Assert.True(outOfRange);
            Assert.Null(dal.GetLastDayOfUsageNullable(Seed.PatientID));
            Assert.Equal(DateTime.MinValue, dal.GetLastDayOfUsage(Seed.PatientID));

            dal.Save(Seed.PatientID, Summaries());
            // Once both days are stored, the request for Day1 returns Day1 through the next day
            // and is no longer out of range. GetLastDayOfUsage gives Day1 even though the next
            // day, with ConnectTimeDuration 0, is also stored.
            dal.GetTherapyDayEndPoints(Seed.PatientID, Day1, Day1, 3, out start, out end, out outOfRange);

            Assert.False(outOfRange);
            Assert.Equal(Day1, start);
            Assert.Equal(Day1.AddDays(1), end);
            Assert.Equal(Day1, dal.GetLastDayOfUsage(Seed.PatientID));
        }
    }
}
