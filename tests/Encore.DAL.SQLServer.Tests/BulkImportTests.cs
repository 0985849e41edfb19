/*
 * Exercises BulkImportDataAccess against a live database across the EDI import workflow: job sets,
 * per-patient entity jobs and their statuses, entity mappings to existing records, queued
 * compliance imports, patient creation jobs and summarized patient data. One shared data access
 * object acts as user "importer" for company 5. The helpers create job sets and jobs under that
 * same company, so company-scoped reads find them and lookups for company 6 do not. Patients and
 * interactions are seeded with direct SQL. Several tests then backdate timestamps the same way to
 * simulate stalled work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Compression;
using Encore.DAL.SQLServer.BulkImport;
using Encore.DataContainers.BulkImport;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.Import;
using Encore.EDI.DataContainers.Types.People;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class BulkImportTests : DatabaseTest
    {
        /// <summary>
        /// The data access writes Username and CompanyID as the acting user and company, which is
        /// where the "importer" and 5 expected in the assertions come from.
        /// </summary>
        private readonly BulkImportDataAccess import = new BulkImportDataAccess { Username = "importer", CompanyID = 5 };

        private int NewJobSet(string machine = "M1")
        {
            // Each set is created queue based with a fixed data source name and EDI version, and
            // GetJobSetInfo is later expected to return these unchanged.
            EDIJobSet set = new EDIJobSet { MachineId = machine, DataSourceName = "EncorePro", EDIVersion = "2.4", DataSourceType = EDIDataSourceType.QueueBased };
            import.AddEDIJobSet(5, set);
            // AddEDIJobSet writes the new key into set.Id.
            return set.Id;
        }

        private int NewPatientJob(int setId, string entityId, string last = "Doe")
        {
            // The facility patient id is "F-" plus the entity id, so a job for "EP-1" carries
            // "F-EP-1".
            return import.AddEDIPatientEntityJob(5, setId, entityId, "importer", new PatientDT { FirstName = "Jane", MiddleName = "Q", LastName = last, FaclityPatientID = "F-" + entityId });
        }

        private static int NewPatient(Guid guid)
        {
            // Person keys are generated by the database, so the key is read back by GUID and
            // reused as the Patient key.
            StandIn.Sql("INSERT INTO Person (PersonGUID, CompanyID) VALUES (@p0, 5)", guid);
            int id = Convert.ToInt32(StandIn.Sql("SELECT PersonID FROM Person WHERE PersonGUID = @p0", guid));
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID) VALUES (@p0, 5)", id);
            return id;
        }

        private static void NewInteraction(int patientId, Guid guid, DateTime time)
        {
            // Every seeded interaction is interaction type 1 for company 5, and only the time
            // differs between calls.
            StandIn.Sql("INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime) VALUES (@p0, 5, @p1, 1, @p2)", guid, patientId, time);
        }

        [Fact]
        public void PatientSummarizedDataIsRecomputedFromItsInteractions()
        {
            int patientId = NewPatient(Guid.NewGuid());
            NewInteraction(patientId, Guid.NewGuid(), new DateTime(2026, 3, 1));
            NewInteraction(patientId, Guid.NewGuid(), new DateTime(2026, 3, 9));

            import.UpdateAllPatientSummarizedData(patientId);

            // With two interactions seeded, the count is 2 and the last interaction time is the
            // later of the two. LastUpdatedBy comes from the data access Username.
            Assert.Equal(2, StandIn.Sql("SELECT InteractionCount FROM PatientSummarizedData WHERE PatientID = @p0", patientId));
            Assert.Equal(new DateTime(2026, 3, 9), StandIn.Sql("SELECT LastInteractionTime FROM PatientSummarizedData WHERE PatientID = @p0", patientId));
            Assert.Equal("importer", StandIn.Sql("SELECT LastUpdatedBy FROM PatientSummarizedData WHERE PatientID = @p0", patientId));
        }

        [Fact]
        public void EntityMappingIsAddedAndLookedUp()
        {
            Guid patientGuid = Guid.NewGuid();
            int patientId = NewPatient(patientGuid);
            // The mapping links the external id "EP-1" to the GUID of the seeded patient.
            EntityMapping mapping = new EntityMapping { EntityId = "EP-1", EntityType = EntityType.Patient, EAGuid = patientGuid };
            int setId = NewJobSet();
            // The mapping names no job set, so the job for "EP-1" in this set is the only link
            // that lets the by-job-set lookups return it.
            NewPatientJob(setId, "EP-1");

            Assert.False(import.DoesEntityMappingExist(5, mapping));
            Assert.True(import.AddEntityMapping("importer", 5, mapping) > 0);
            List<EntityMapping> mappings = new List<EntityMapping>();
            import.GetEntityMappings(5, EntityType.Patient, ref mappings);
            List<EntityMapping> bySet, patients;
            import.GetPatientEntityMappingsByJobSet(setId, out bySet);
            import.GetPatientMappings(setId, out patients);

            Assert.True(import.DoesEntityMappingExist(5, mapping));
            Assert.Equal(patientGuid, import.GetImportEntityEncoreAnywhereGUID(5, EntityType.Patient, "EP-1"));
            Assert.Equal(patientId, import.GetImportEntityEncoreAnywhereID(5, EntityType.Patient, "EP-1"));
            // The same external id under company 6 has no mapping, so the GUID lookup returns
            // Guid.Empty instead of throwing.
            Assert.Equal(Guid.Empty, import.GetImportEntityEncoreAnywhereGUID(6, EntityType.Patient, "EP-1"));
            Assert.Equal("EP-1", mappings.Single().EntityId);
            Assert.Equal(patientGuid, bySet.Single().EAGuid);
            Assert.Equal(EntityType.Patient, patients.Single().EntityType);
        }

        [Fact]
        public void PatientInteractionMappingsAreFoundByPatientGuid()
        {
            Guid patientGuid = Guid.NewGuid(), interactionGuid = Guid.NewGuid(), reminderGuid = Guid.NewGuid();
            int patientId = NewPatient(patientGuid);
            NewInteraction(patientId, interactionGuid, DateTime.Today);
            // The reminder belongs to the same patient as the interaction. Neither mapping names
            // the patient, yet both are found later from the patient's GUID through these rows.
            StandIn.Sql("INSERT INTO Reminder (ReminderGUID, CompanyID, PatientID) VALUES (@p0, 5, @p1)", reminderGuid, patientId);
            import.AddEntityMapping("importer", 5, new EntityMapping { EntityId = "I-1", EntityType = (EntityType)3, EAGuid = interactionGuid });
            import.AddEntityMapping("importer", 5, new EntityMapping { EntityId = "R-1", EntityType = (EntityType)4, EAGuid = reminderGuid });

            List<EntityMapping> interactions, reminders;
            import.GetInteractionMappings(patientGuid, out interactions);
            import.GetReminderMappings(patientGuid, out reminders);

            Assert.Equal("I-1", interactions.Single().EntityId);
            Assert.Equal("R-1", reminders.Single().EntityId);
            Assert.Equal((EntityType)4, reminders.Single().EntityType);
        }

        [Fact]
        public void JobSetIsCreatedReadUpdatedAndCompleted()
        {
            int setId = NewJobSet();
            int jobId = NewPatientJob(setId, "EP-1");

            import.SetEDIJobSetStatus(setId, EDIJobSetStatus.PendingCompliance, "M2");
            import.UpdateEDIJobSetEDIEntityJobCount(setId, 1, "importer", 5);
            import.UpdateEDIJobSetUserNotifiedFlag(setId, true, "importer");
            // Setting the status with machine "M2" moves the set to that machine, so the read for
            // "M2" finds it and the later read for "M1" returns null.
            EDIJobSet read = import.GetJobSetInfo(setId, "M2");
            EDIJobSet mapping;
            import.GetEDIMappingJobSet(5, out mapping);
            EDIJobSet otherCompany;
            import.GetEDIMappingJobSet(6, out otherCompany);
            // This is read before the set's only job is marked ImportComplete. The list is empty
            // here and holds the set once that job is complete.
            List<int> beforeDone = import.GetJobSetsThatNeedMarkedAsCompleted();
            import.SetEDIJobStatus(jobId, EDIJobStatus.ImportComplete);

            Assert.True(setId > 0);
            Assert.Equal(EDIJobSetStatus.PendingCompliance, read.Status);
            Assert.Equal(new object[] { 5, "importer", "EncorePro", "2.4", 1, true, EDIDataSourceType.QueueBased },
                new object[] { read.CompanyID, read.Username, read.DataSourceName, read.EDIVersion, read.EDIEntityJobCount, read.UserNotified, read.DataSourceType });
            Assert.Null(import.GetJobSetInfo(setId, "M1"));
            Assert.Equal(setId, mapping.Id);
            // Company 6 has no job set, so the out value is null.
            Assert.Null(otherCompany);
            Assert.Empty(beforeDone);
            Assert.Equal(new[] { setId }, import.GetJobSetsThatNeedMarkedAsCompleted());
            Assert.Equal(EDIDataSourceType.QueueBased, import.GetEDIJobSetDataSourceTypeByEntityJobID(jobId));
        }

        [Fact]
        public void ActiveOnlyLeavesOutFinishedJobSets()
        {
            // Both sets start in the same state, and only done is moved to ImportComplete.
            int running = NewJobSet(), done = NewJobSet();
            import.SetEDIJobSetStatus(done, EDIJobSetStatus.ImportComplete);

            // With the flag true the finished set is left out; with false it comes back carrying
            // its status.
            Assert.Equal(new[] { running }, import.GetEDIJobSetsForCompany(5, true).Select(s => s.Id));
            Assert.Equal(EDIJobSetStatus.ImportComplete, import.GetEDIJobSetsForCompany(5, false).Single(s => s.Id == done).Status);
            // Sets created moments ago are not reported as stale for a threshold of 1.
            Assert.Empty(import.GetStaleEDIJobSets(1));
        }

        [Fact]
        public void PatientJobIsTrackedThroughItsStatuses()
        {
            int setId = NewJobSet();
            // The last name "Roe" lets the patient job read-back be told apart from the helper's
            // default.
            int jobId = NewPatientJob(setId, "EP-1", "Roe");

            import.SetEDIJobStatus(jobId, EDIJobStatus.PendingCompliance, "M1");
            import.SetEDIEntityJobPriority(jobId, 3);
            EDIJobStatus status;
            int jobSetId;
            import.GetEDIJobStatus(jobId, "M1", out status, out jobSetId);
            List<EDIPatientJob> patientJobs;
            import.GetEDIPatientJobs("M1", out patientJobs);
            List<EDIJob> pending;
            import.GetEDIJobsPendingCompliance(setId, "M1", out pending);

            Assert.True(import.DoesEDIEntityJobExist(5, jobId));
            Assert.True(import.DoesEDIEntityJobExistByEntityID(5, setId, "EP-1"));
            Assert.Equal(EDIJobStatus.PendingCompliance, status);
            Assert.Equal(setId, jobSetId);
            Assert.Equal(new object[] { jobId, "EP-1", "F-EP-1", "Roe", EDIJobStatus.PendingCompliance },
                new object[] { patientJobs.Single().Id, patientJobs.Single().EntityId, patientJobs.Single().FacilityPatientId, patientJobs.Single().LastName, patientJobs.Single().Status });
            Assert.Equal(jobId, pending.Single().Id);
            // The priority of 3 set above makes this job count as high priority here.
            Assert.Equal(1, import.GetEDIHighPriorityJobCountForJobSet(jobId));
            Assert.Equal(1, import.GetPatientsPendingComplianceCountbyJobSet(5, setId));
        }

        [Fact]
        public void EveryJobStatusIsStoredAsItsCodeAndReadBackByEveryRead()
        {
            int setId = NewJobSet();
            // One job is created for each status value, each with its own entity id built from the
            // status name.
            foreach (EDIJobStatus sent in Enum.GetValues(typeof(EDIJobStatus)))
            {
                int jobId = NewPatientJob(setId, "EP-" + sent);
                import.SetEDIJobStatus(jobId, sent, "M1");
                EDIJobStatus byMachine, byJob;
                import.GetEDIJobStatus(jobId, "M1", out byMachine);
                import.GetEDIJobStatus(jobId, out byJob);

                // The byte stored in EDIEntityJobStatusID must equal the code GetEDIJobStatusDBID
                // gives for the enum value, and both read overloads must map it back to the same
                // value.
                Assert.Equal(BulkImportDataAccess.GetEDIJobStatusDBID(sent), Convert.ToByte(StandIn.Sql("SELECT EDIEntityJobStatusID FROM EDIEntityJob WHERE EDIEntityJobID = @p0", jobId)));
                Assert.Equal(sent, byMachine);
                Assert.Equal(sent, byJob);
            }

            // Each status value has exactly one job in this set, so the imported and not-imported
            // counts together cover all of them.
            int imported, notImported;
            import.GetJobStatusCounts(setId, out imported, out notImported);

            Assert.Equal(2, imported);
            Assert.Equal(9, notImported);
        }

        [Fact]
        public void StalledJobsAreFoundByTheirStatusAndAge()
        {
            int setId = NewJobSet();
            int importing = NewPatientJob(setId, "EP-1"), pending = NewPatientJob(setId, "EP-2");
            import.SetEDIJobStatus(importing, EDIJobStatus.Importing);
            import.SetEDIJobStatus(pending, EDIJobStatus.PendingCompliance);
            // Backdates LastUpdate by 30 minutes on every job row; the test relies on the table
            // holding only the two jobs made here.
            StandIn.Sql("UPDATE EDIEntityJob SET LastUpdate = @p0", DateTime.Now.AddMinutes(-30));

            // Without a status argument only the Importing job counts as stalled, and with
            // PendingCompliance only the pending one does. An update 30 minutes old is past a
            // 20-minute limit but within a 40-minute one, so the last query is empty.
            Assert.Equal(new[] { importing }, import.GetStalledEDIEntityJobs(TimeSpan.FromMinutes(20)));
            Assert.Equal(new[] { pending }, import.GetStalledEDIEntityJobs(TimeSpan.FromMinutes(20), EDIJobStatus.PendingCompliance));
            Assert.Empty(import.GetStalledEDIEntityJobs(TimeSpan.FromMinutes(40), EDIJobStatus.PendingCompliance));
        }

        [Fact]
        public void ClearedJobsLoseTheirQueuedComplianceData()
        {
            int setId = NewJobSet();
            int first = NewPatientJob(setId, "EP-1"), second = NewPatientJob(setId, "EP-2"), third = NewPatientJob(setId, "EP-3");
            // Each job gets a one-byte compliance payload queued before it is cleared.
            foreach (int jobId in new[] { first, second, third })
            {
                import.InsertEDIComplianceImportJob(jobId, new byte[] { 1 }, EDIDataSourceType.FileBased, CompressionTypes.DeflateCompressed);
            }

            import.ClearEDIEntityJobs(new List<int> { first, third });
            import.ClearEDIEntityJob(second);
            // The list overload and the single-job overload both clear. The third job, cleared
            // through the list, reads back as ManuallyCleared.
            EDIJobStatus status;
            import.GetEDIJobStatus(third, out status);

            Assert.Equal(EDIJobStatus.ManuallyCleared, status);
            // After all three jobs are cleared, no queued compliance job is left in the
            // non-priority listing.
            Assert.Empty(import.GetEDIComplianceImportJobs(10, false));
        }

        [Fact]
        public void ComplianceImportIsQueuedByPriorityReadAndDeleted()
        {
            int setId = NewJobSet();
            int normal = NewPatientJob(setId, "EP-1"), urgent = NewPatientJob(setId, "EP-2");
            import.SetEDIEntityJobPriority(urgent, 2);
            // The payload includes a byte above 127 to check that bytes round-trip unchanged.
            byte[] data = { 1, 2, 3, 250 };

            import.InsertEDIComplianceImportJob(normal, data, EDIDataSourceType.FileBased, CompressionTypes.DeflateCompressed);
            import.InsertEDIComplianceImportJob(urgent, data, EDIDataSourceType.na, CompressionTypes.DeflateCompressed);
            import.SetEDIEntityJobInteractionDataSuccess(normal, false);
            // This is read after the interaction data was marked unsuccessful, so
            // AllInteractionDataSuccessful comes back false.
            EDIComplianceImportJob job = import.GetEDIComplianceImportJob(normal);

            // The urgent job, given priority 2, shows up only in the priority listing, and the
            // normal job only in the other.
            Assert.Equal(new[] { urgent }, import.GetEDIComplianceImportJobs(10, true));
            Assert.Equal(new[] { normal }, import.GetEDIComplianceImportJobs(10, false));
            Assert.Equal(data, job.ComplianceData);
            // The EDIDataSourceType given at insert maps to the matching
            // EDIComplianceImportJobType: FileBased becomes FileBased, and na becomes na, as
            // checked below.
            Assert.Equal(new object[] { setId, 5, "EP-1", "importer", false, EDIComplianceImportJobType.FileBased, CompressionTypes.DeflateCompressed },
                new object[] { job.EDIJobSetID, job.CompanyID, job.EntityIdentifier, job.UserName, job.AllInteractionDataSuccessful, job.ImportJobType, job.Compression });
            Assert.False(import.GetEDIInteractionStatus(5, normal));
            Assert.Equal(EDIComplianceImportJobType.na, import.GetEDIComplianceImportJob(urgent).ImportJobType);

            import.DeleteEDIComplianceImportJob(normal, "importer");

            // After deletion the lookup returns null rather than an empty job.
            Assert.Null(import.GetEDIComplianceImportJob(normal));
        }

        [Fact]
        public void ComplianceImportForAnotherCompanysJobIsRefused()
        {
            int jobId = NewPatientJob(NewJobSet(), "EP-1");
            // Same user, but company 6, which does not own the job.
            BulkImportDataAccess otherCompany = new BulkImportDataAccess { Username = "importer", CompanyID = 6 };

            // The insert is rejected with DataAccessException, and the company 5 object then
            // confirms that nothing was queued.
            Assert.Throws<DataAccessException>(() => otherCompany.InsertEDIComplianceImportJob(jobId, new byte[] { 1 }, EDIDataSourceType.FileBased, CompressionTypes.DeflateCompressed));
            Assert.Null(import.GetEDIComplianceImportJob(jobId));
        }

        [Fact]
        public void PatientCreationJobsAreHandedOutOnceRecoveredAndDeleted()
        {
            int setId = NewJobSet();
            import.InsertEDIPatientCreationJob(setId, new byte[] { 9, 8 }, CompressionTypes.DeflateCompressed);
            import.InsertEDIPatientCreationJob(setId, new byte[] { 7 }, CompressionTypes.DeflateCompressed);

            // Asking for one job hands out the first one inserted. The second call has room for
            // five but returns only the remaining job, so a job already handed out is not returned
            // again.
            IList<EDIPatientCreationJob> first = import.GetEDIPatientCreationJobs(1);
            IList<EDIPatientCreationJob> second = import.GetEDIPatientCreationJobs(5);
            // Backdating StartTime on both handed-out jobs puts them past the 20-minute limit, so
            // both are recovered and the count is 2.
            StandIn.Sql("UPDATE EDIPatientCreationJob SET StartTime = @p0", DateTime.Now.AddMinutes(-30));
            int recovered = import.RecoverStalledEDIPatientCreationJobs(TimeSpan.FromMinutes(20));
            import.DeleteEDIPatientCreationJob(first[0].EDIPatientCreationJobID, "importer");

            Assert.Equal(new byte[] { 9, 8 }, first.Single().PatientData);
            Assert.Equal(new object[] { setId, 5, "importer", CompressionTypes.DeflateCompressed },
                new object[] { first[0].EDIJobSetID, first[0].CompanyID, first[0].UserName, first[0].Compression });
            Assert.Equal(new byte[] { 7 }, second.Single().PatientData);
            Assert.Equal(2, recovered);
            // Once the first job is deleted, only the recovered second job is handed out again.
            Assert.Equal(second[0].EDIPatientCreationJobID, import.GetEDIPatientCreationJobs(5).Single().EDIPatientCreationJobID);
        }

        [Fact]
        public void ImportedComplianceInteractionStatusIsTrackedUntilComplete()
        {
            Guid patientGuid = Guid.NewGuid(), interactionGuid = Guid.NewGuid();
            NewInteraction(NewPatient(patientGuid), interactionGuid, DateTime.Today);
            import.AddEntityMapping("importer", 5, new EntityMapping { EntityId = "C-1", EntityType = (EntityType)3, EAGuid = interactionGuid });

            import.InsertImportComplianceInteractionStatus(5, "importer", "C-1");
            // The status starts incomplete. The per-patient count reaches it through mapping
            // "C-1", its interaction and that interaction's patient, and the count drops from 1 to
            // 0 after the update.
            bool before = import.IsImportComplianceInteractionComplete(5, "C-1");
            int incompleteBefore = import.GetIncompleteComplianceCountForEDIImportPatient(5, patientGuid);
            import.UpdateImportComplianceInteractionStatus(5, "C-1");

            Assert.False(before);
            Assert.Equal(1, incompleteBefore);
            Assert.True(import.IsImportComplianceInteractionComplete(5, "C-1"));
            Assert.Equal(0, import.GetIncompleteComplianceCountForEDIImportPatient(5, patientGuid));
        }

        [Fact]
        public void ComplianceStubIsMarkedDeletedAndDemographicsTransferCounted()
        {
            Guid patientGuid = Guid.NewGuid();
            int patientId = NewPatient(patientGuid);
            NewInteraction(patientId, Guid.NewGuid(), DateTime.Today);
            // Reads the only interaction row, relying on no other interactions existing.
            int interactionId = Convert.ToInt32(StandIn.Sql("SELECT InteractionID FROM Interaction"));
            int setId = NewJobSet();
            NewPatientJob(setId, "EP-1");
            // Two jobs exist but only EP-1 gets a patient mapping, so the demographics transfer
            // count is 1.
            NewPatientJob(setId, "EP-2");
            import.AddEntityMapping("importer", 5, new EntityMapping { EntityId = "EP-1", EntityType = EntityType.Patient, EAGuid = patientGuid });

            import.DeleteEDIComplianceInteractionStub(interactionId, "importer", 5);
            int transferred;
            import.GetEDIJobSetPatientDemographicsTransferCount(setId, out transferred);

            // The stub is soft deleted: the row stays in place with its Deleted flag set.
            Assert.Equal(true, StandIn.Sql("SELECT Deleted FROM Interaction WHERE InteractionID = @p0", interactionId));
            Assert.Equal(1, transferred);
        }
    }
}
