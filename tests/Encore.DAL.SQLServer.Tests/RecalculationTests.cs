/*
 * Tests PatientRecalculationDataAccess in several areas. It covers the patient recalculation
 * queue: adding, fetching with locks, finding stalled jobs, recording failures and reporting
 * status by patient, type and office. It also covers recalculating compliance from stored day
 * aggregates, reading stored therapy blobs as DataTables and writing them back, and deleting
 * interactions along with moving their reminders and cleaning the summarized-data cache. Rows are
 * often arranged or checked with raw SQL through StandIn.Sql, for example back-dating a lock or
 * seeding a queue ID beyond the int range. Each call site builds its own data-access object
 * through Dal, with the same user and company.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Encore.DAL.SQLServer.PatientTherapyData;
using Encore.DataContainers;
using Encore.DataContainers.PatientRecalculation;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class RecalculationTests : DatabaseTest
    {
        /// <summary>
        /// The fixed first therapy day shared by the queue, compliance and blob tests.
        /// </summary>
        private static readonly DateTime Day1 = new DateTime(2026, 3, 2);

        public RecalculationTests()
        {
            Seed.People();
        }

        private static PatientRecalculationDataAccess Dal()
        {
            return new PatientRecalculationDataAccess { Username = "nurse", CompanyID = 1 };
        }

        [Fact]
        public void QueueItemsAreAddedFetchedLockedUnlockedFailedAndDeleted()
        {
            PatientRecalculationDataAccess dal = Dal();
            long first = dal.AddPatientToRecalculationQueue(1, Seed.PatientID, RecalculationTypes.All, Day1, Day1.AddDays(6), 2);
            long other = dal.AddPatientToRecalculationQueue(2, Seed.OtherPatientID, RecalculationTypes.Compliance, null, null, null);
            long newer = dal.AddPatientToRecalculationQueue(1, Seed.PatientID, RecalculationTypes.All, null, null, null);

            // Fetching marks the returned items as locked. Of the three rows, only newer and other
            // come back; first is an earlier row for the same patient as newer.
            IList<RecalculationItem> fetched = dal.GetPatientRecalculationQueueItems(10, 2);
            // A second fetch returns nothing while those items stay locked.
            int fetchedAgain = dal.GetPatientRecalculationQueueItems(10, 2).Count;
            // Back-dating LockedTime makes other count as stalled for
            // GetStalledRecalculationJobs(1), while newer, locked just now, is not reported.
            StandIn.Sql("UPDATE PatientRecalculationQueue SET LockedTime = '2000-01-01 00:00:00.000' WHERE QueueID = @p0", other);
            IList<RecalculationItem> stalled = dal.GetStalledRecalculationJobs(1);
            bool unlocked = dal.UnlockRecalculationQueueItems(new List<long> { other });
            // Unlocking other makes it fetchable again, and it is the only row that comes back.
            RecalculationItem refetched = dal.GetPatientRecalculationQueueItems(10, 2).Single();
            // Records the refetched item as failed, with newer as its retry queue ID.
            dal.InsertFailedPatientRecalculation(refetched, newer);
            dal.DeleteRecalculationQueueItem(first);

            Assert.Equal(new[] { newer, other }, fetched.Select(i => i.QueueID));
            Assert.True(fetched.All(i => i.Locked));
            Assert.Equal(Seed.OtherPatientID, fetched[1].PatientID);
            Assert.Equal((int)RecalculationTypes.Compliance, fetched[1].RecalculationTypeID);
            // other reads back with CompanyID 1, even though its first argument to
            // AddPatientToRecalculationQueue was 2.
            Assert.Equal(1, fetched[1].CompanyID);
            Assert.Equal(0, fetchedAgain);
            Assert.Equal(other, stalled.Single().QueueID);
            Assert.True(unlocked);
            Assert.Equal(other, refetched.QueueID);
            Assert.Equal(newer, Convert.ToInt64(StandIn.Sql("SELECT RetryQueueID FROM FailedPatientRecalculation WHERE FailedQueueID = @p0", other)));
            // Three rows minus the deleted first row leaves two.
            Assert.Equal(2L, Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM PatientRecalculationQueue")));
        }

        [Fact]
        public void QueueIdsBeyondIntComeBackWhole()
        {
            // Seeds a QueueID of 3000000000, above Int32.MaxValue (2147483647), so the next
            // generated ID must also be carried as a long.
            StandIn.Sql("INSERT INTO PatientRecalculationQueue (QueueID, Precedence, PatientID, RecalculationTypeID, DateCreated) VALUES (3000000000, 1, @p0, 1, '2026-03-01 00:00:00.000')", Seed.PatientID);

            long added = Dal().AddPatientToRecalculationQueue(1, Seed.OtherPatientID, RecalculationTypes.All, null, null, null);
            IList<RecalculationItem> fetched = Dal().GetPatientRecalculationQueueItems(10, 1);

            // The next ID follows the seeded one: 3000000000 + 1.
            Assert.Equal(3000000001L, added);
            Assert.Equal(new[] { 3000000000L, 3000000001L }, fetched.Select(i => i.QueueID));
        }

        [Fact]
        public void QueueStatusIsReportedForPatientTypeAndOffice()
        {
            // Puts both seeded patients in office 5, so the office status covers two patients.
            StandIn.Sql("UPDATE Person SET OfficeID = 5 WHERE PersonID IN (@p0, @p1)", Seed.PatientID, Seed.OtherPatientID);
            PatientRecalculationDataAccess dal = Dal();
            dal.AddPatientToRecalculationQueue(1, Seed.OtherPatientID, RecalculationTypes.All, null, null, null);
            long queueId = dal.AddPatientToRecalculationQueue(1, Seed.PatientID, RecalculationTypes.Compliance, null, null, null);

            bool recalculating, locked, byTypeRecalculating, complianceRecalculating, officeRecalculating;
            long place, id, unusedPlace, unusedId;
            int percent;
            // The patient was queued after the other patient, so its place is 2. The row has not
            // been fetched, so it is not locked.
            dal.GetPatientRecalculationStatus(Seed.PatientID, true, out recalculating, out place, out locked, out id);
            // The patient's only row is a Compliance one, so the check for All finds nothing while
            // the compliance check finds it.
            dal.GetPatientRecalculationStatusByType(Seed.PatientID, false, RecalculationTypes.All, out byTypeRecalculating, out unusedPlace, out locked, out unusedId);
            dal.GetPatientComplianceRecalculationStatus(Seed.PatientID, false, out complianceRecalculating, out unusedPlace, out locked, out unusedId);
            bool officeRead = dal.GetOfficeRecalculationStatus(5, out officeRecalculating, out percent);
            dal.DeleteRecalculationQueueItem(queueId);
            int percentAfter;
            dal.GetOfficeRecalculationStatus(5, out officeRecalculating, out percentAfter);

            Assert.True(recalculating);
            Assert.Equal(2, place);
            Assert.Equal(queueId, id);
            Assert.False(locked);
            Assert.False(byTypeRecalculating);
            Assert.True(complianceRecalculating);
            Assert.True(officeRead);
            // Both patients in office 5 are queued, so 0 percent is done. After one of the two
            // rows is deleted, 1 of 2 gives 50.
            Assert.Equal(0, percent);
            Assert.Equal(50, percentAfter);
        }

        [Fact]
        public void OfficesAndCompaniesArePutInTheQueueWhole()
        {
            StandIn.Sql("UPDATE Person SET OfficeID = 5 WHERE PersonID = @p0", Seed.PatientID);
            PatientRecalculationDataAccess dal = Dal();

            dal.AddPatientsByOfficeToRecalculationQueue(3, 5, RecalculationTypes.SummarizedData);
            dal.AddPatientsByCompanyToRecalculationQueue(4, 1, RecalculationTypes.All);

            // Lists PatientID:Precedence in QueueID order. There is one row at precedence 3 from
            // the office call, then both company patients at precedence 4, so a patient already
            // queued through its office is queued again through its company.
            Assert.Equal("20:3 20:4 21:4", StandIn.Sql("SELECT group_concat(PatientID || ':' || Precedence, ' ') FROM (SELECT * FROM PatientRecalculationQueue ORDER BY QueueID)"));
        }

        [Fact]
        public void ComplianceIsRecalculatedFromTheStoredDays()
        {
            // Two stored days for the patient: one with usage 20000 and one with usage 100.
            StandIn.Sql("INSERT INTO TherapyDayAggregate (PatientID, DayStorageDate, Usage) VALUES (@p0, @p1, 20000), (@p0, @p2, 100)", Seed.PatientID, Day1, Day1.AddDays(1));
            int score;
            DateTime? asOf;

            Dal().RecalculatePatientSummarizedDataByPatient(Seed.PatientID, out score, out asOf);

            // The expected score is 50 and the as-of date is the later of the two days; the same
            // score is also written to PatientSummarizedData.
            Assert.Equal(50, score);
            Assert.Equal(Day1.AddDays(1), asOf);
            Assert.Equal(50L, Convert.ToInt64(StandIn.Sql("SELECT QuickScore FROM PatientSummarizedData WHERE PatientID = @p0", Seed.PatientID)));
        }

        [Fact]
        public void StoredBlobsAreReadAsTablesAndWrittenBack()
        {
            // Stores a therapy download and keeps its interaction ID, which the split-day row
            // below refers to.
            int download = TherapyDownloads.Save(TherapyDownloads.Download(TherapyDownloads.Channel(PeriodicChannelTypes.Flow, 1f, 2f)));
            PatientSummarizedTherapyData pstd = new PatientSummarizedTherapyData();
            // A SessionID above Int32.MaxValue checks that AppSessionID is read back as a long.
            pstd.AddSummarizedSession(new SummarizedSession { Information = new SessionInfo { SessionID = 3000000001, StartTime = Day1.AddHours(22), EndTime = Day1.AddHours(30) } });
            pstd.AddSummarizedDay(new SummarizedDay(Day1, TimeSpan.Zero, 0) { BlowerTimeDuration = 100, ConnectTimeDuration = 90 });
            new PSTDDataAccess().Save(Seed.PatientID, pstd);
            StandIn.Sql("INSERT INTO TherapySplitDayStorage (PatientID, InteractionID, DayStorageDate, TherapyDayStorageData, Version, SerializedType, CompressionTypeID) VALUES (@p0, @p1, @p2, X'01', 8, 31, 1)",
                Seed.PatientID, download, Day1);
            PatientRecalculationDataAccess dal = Dal();
            byte[] blob = { 9, 8, 7 };

            DataTable sessions, waveForms, days, splitDays, repository;
            Assert.True(dal.GetDeviceSessionsByPatient(Seed.PatientID, out sessions));
            Assert.True(dal.GetWaveFormsByPatientID(Seed.PatientID, out waveForms));
            Assert.True(dal.GetTherapyDayStorageByPatientID(Seed.PatientID, out days));
            Assert.True(dal.GetTherapySplitDayStorageByPatientID(Seed.PatientID, out splitDays));
            Assert.True(dal.GetTherapyDataRepositoryByPatientID(Seed.PatientID, 1, out repository));
            Assert.Equal(3000000001L, sessions.Rows[0]["AppSessionID"]);
            Assert.Equal(3000000001L, waveForms.Rows[0]["AppSessionID"]);
            // Each table must hold one row and exactly one byte[] column. That column gets the new
            // blob and CompressionTypeID is set to 1 before the table is written back.
            foreach (DataTable table in new[] { sessions, waveForms, days, splitDays, repository })
            {
                Assert.Equal(1, table.Rows.Count);
                // The blob column is found by its type, so one loop can handle tables whose blob
                // columns have different names.
                string column = table.Columns.Cast<DataColumn>().Single(c => c.DataType == typeof(byte[])).ColumnName;
                table.Rows[0][column] = blob;
                table.Rows[0]["CompressionTypeID"] = 1;
            }

            Assert.True(dal.UpdateDeviceSessions(sessions));
            Assert.True(dal.UpdateWaveForms(waveForms));
            Assert.True(dal.UpdateTherapyDayStorage(days));
            Assert.True(dal.UpdateTherapySplitDayStorage(splitDays));
            Assert.True(dal.UpdateTherapyDataRepository(repository));

            Assert.Equal(blob, StandIn.Sql("SELECT TherapySessionSummaryData FROM DeviceSessions"));
            Assert.Equal(blob, StandIn.Sql("SELECT TherapyDayStorageData FROM TherapyDayStorage"));
            Assert.Equal(blob, StandIn.Sql("SELECT TherapyDayStorageData FROM TherapySplitDayStorage"));
            // Waveforms and the repository are read from the EncoreWarehouse database rather than
            // the default one.
            Assert.Equal(blob, StandIn.Sql("EncoreWarehouse", "SELECT WaveFormData FROM WaveForms"));
            Assert.Equal(blob, StandIn.Sql("EncoreWarehouse", "SELECT TherapyData FROM TherapyDataRepository"));
        }

        [Fact]
        public void InteractionsAreDeletedTheirRemindersMovedAndTheCacheCleaned()
        {
            int oldDownload = TherapyDownloads.Save(TherapyDownloads.Download());
            int newDownload = TherapyDownloads.Save(TherapyDownloads.Download());
            // The GUID of the older download is what the move and delete calls take.
            Guid oldGuid = new PTDDataAccess().GetInteractionById(oldDownload).Key;
            StandIn.Sql("INSERT INTO InteractionReminderResolution (InteractionID, ReminderID) VALUES (@p0, 1)", oldDownload);
            // Cache rows last accessed 40 and 10 days ago.
            StandIn.Sql("INSERT INTO SummarizedDataCache (PatientID, LastAccessed) VALUES (20, @p0), (21, @p1)", DateTime.Now.AddDays(-40), DateTime.Now.AddDays(-10));
            PatientRecalculationDataAccess dal = Dal();

            // Moves the reminder resolution from the old interaction to newDownload before the old
            // interaction is deleted.
            bool moved = dal.MoveInteractionReminder(oldGuid, newDownload, 1);
            bool deleted = dal.DeleteInteraction(oldGuid, "nurse", 1);
            // Deleting an interaction that is already gone returns false.
            bool deletedAgain = dal.DeleteInteraction(oldGuid, "nurse", 1);
            // With the default age, the 40-day-old row is removed and the 10-day-old row stays;
            // with 5, the remaining row goes too.
            dal.CleanSummarizedDataCache();
            long cachedAfterDefault = Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM SummarizedDataCache"));
            dal.CleanSummarizedDataCache(5);

            Assert.True(moved);
            Assert.Equal(newDownload, Convert.ToInt32(StandIn.Sql("SELECT InteractionID FROM InteractionReminderResolution")));
            Assert.True(deleted);
            Assert.False(deletedAgain);
            PatientTherapyDeviceDataRaw loaded;
            Assert.False(new PTDDataAccess().LoadByInteractionID(oldDownload, out loaded));
            Assert.Equal(1L, cachedAfterDefault);
            Assert.Equal(0L, Convert.ToInt64(StandIn.Sql("SELECT COUNT(*) FROM SummarizedDataCache")));
        }
    }
}
