/*
 * Declares the data calls of EDI bulk import. They cover entity mappings, job sets and their
 * per-entity jobs with statuses and priorities, compressed compliance and patient-creation
 * payloads, and stalled-job recovery. Many reads deliver their results through out or ref
 * parameters instead of return values. Several calls come as overload pairs, where one overload
 * also takes a machine ID.
 */
using System;
using System.Collections.Generic;
using Compression;
using Encore.DataContainers.BulkImport;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.Import;
using Encore.EDI.DataContainers.Types.People;

namespace Encore.DAL.Interface.BulkImport
{
    public interface IBulkImportDataAccess
    {
        void UpdateAllPatientSummarizedData(int patientId);

        void UpdateAllPatientSummarizedData(int patientId, string username);

        /// <summary>
        /// The list is passed by ref, so the caller's variable may come back pointing at a
        /// different list than the one passed in.
        /// </summary>
        void GetEntityMappings(int companyId, EntityType entityType, ref List<EntityMapping> entityMappings);

        /// <summary>
        /// Because this is an out parameter, any value the caller holds is ignored, and the list is
        /// assigned before a normal return.
        /// </summary>
        void GetPatientEntityMappingsByJobSet(int ediJobSetID, out List<EntityMapping> entityMappings);

        int AddEntityMapping(string username, int companyId, EntityMapping entityMapping);

        bool DoesEntityMappingExist(int companyId, EntityMapping entityMapping);

        /// <summary>
        /// This lookup keys on company, entity type and a string entity ID and returns a Guid;
        /// GetImportEntityEncoreAnywhereID takes the same three values and returns an int.
        /// </summary>
        Guid GetImportEntityEncoreAnywhereGUID(int companyID, EntityType entityType, string entityID);

        int GetImportEntityEncoreAnywhereID(int companyID, EntityType entityType, string entityID);

        List<EDIJobSet> GetEDIJobSetsForCompany(int companyId, bool activeOnly);

        /// <summary>
        /// Both counts come back through out parameters, and both are assigned on a normal return.
        /// </summary>
        void GetJobStatusCounts(int jobsetId, out int jobsImportedCount, out int jobsNotImportedCount);

        EDIJobSet GetJobSetInfo(int ediJobSetId);

        EDIJobSet GetJobSetInfo(int ediJobSetId, string machineID);

        /// <summary>
        /// Staleness is given here as a whole number of days, whereas GetStalledEDIEntityJobs takes
        /// a TimeSpan.
        /// </summary>
        List<EDIJobSet> GetStaleEDIJobSets(int daysOfStaleness);

        void AddEDIJobSet(int companyId, EDIJobSet ediJobSet);

        void GetEDIPatientJobs(string machineId, out List<EDIPatientJob> ediPatientJobs);

        void GetEDIPatientJobs(out List<EDIPatientJob> ediPatientJobs);

        void GetEDIJobsPendingCompliance(int ediJobSetId, string machineId, out List<EDIJob> ediJobs);

        void SetEDIJobStatus(int ediJobId, EDIJobStatus ediJobStatus, string machineId);

        void SetEDIJobStatus(int ediJobId, EDIJobStatus ediJobStatus);

        void SetEDIJobSetStatus(int ediJobSetId, EDIJobSetStatus ediJobSetStatus, string machineId);

        void SetEDIJobSetStatus(int ediJobSetId, EDIJobSetStatus ediJobSetStatus);

        void SetEDIEntityJobPriority(int ediEntityJobID, int priority);

        /// <summary>
        /// The three GetEDIJobStatus overloads differ in whether they take a machine ID and whether
        /// they also return the job set ID through an out parameter.
        /// </summary>
        void GetEDIJobStatus(int ediJobId, string machineId, out EDIJobStatus ediJobStatus);

        void GetEDIJobStatus(int ediJobId, out EDIJobStatus ediJobStatus);

        void GetEDIJobStatus(int ediJobId, string machineId, out EDIJobStatus ediJobStatus, out int ediJobSetID);

        EDIDataSourceType GetEDIJobSetDataSourceTypeByEntityJobID(int ediEntityJobID);

        void GetEDIMappingJobSet(int companyId, out EDIJobSet ediJobSet);

        void GetPatientMappings(int ediJobSetId, out List<EntityMapping> patientMappings);

        void GetReminderMappings(Guid eaPatientGuid, out List<EntityMapping> reminderMappings);

        void GetInteractionMappings(Guid eaPatientGuid, out List<EntityMapping> interactionMappings);

        /// <summary>
        /// The complianceData bytes travel with the CompressionTypes value that describes them.
        /// Compression.Decompress with that same value restores them, while Unknown, SuspectData or
        /// Invalid would make it throw.
        /// </summary>
        void InsertEDIComplianceImportJob(int ediEntityJobID, byte[] complianceData, EDIDataSourceType dataSourceType, CompressionTypes compression);

        int GetEDIHighPriorityJobCountForJobSet(int ediEntityJobID);

        EDIComplianceImportJob GetEDIComplianceImportJob(int ediEntityJobID);

        /// <summary>
        /// Patient data follows the same rule: the bytes and their CompressionTypes value must
        /// match for Compression.Decompress to restore them.
        /// </summary>
        void InsertEDIPatientCreationJob(int ediEntityJobSetID, byte[] patientData, CompressionTypes compression);

        void InsertImportComplianceInteractionStatus(int companyID, string userName, string entityID);

        void UpdateImportComplianceInteractionStatus(int companyID, string entityID);

        bool IsImportComplianceInteractionComplete(int companyId, string entityID);

        int AddEDIPatientEntityJob(int companyId, int ediJobSetID, string entityIdentifier, string userName, PatientDT patientContainer);

        int GetIncompleteComplianceCountForEDIImportPatient(int companyID, Guid patientGUID);

        int GetPatientsPendingComplianceCountbyJobSet(int companyID, int jobSetID);

        List<int> GetJobSetsThatNeedMarkedAsCompleted();

        void GetEDIJobSetPatientDemographicsTransferCount(int ediJobSetID, out int processedDemoCount);

        void DeleteEDIComplianceImportJob(int ediEntityJobID, string userName);

        void DeleteEDIComplianceInteractionStub(int interactionID, string userName, int companyId);

        void SetEDIEntityJobInteractionDataSuccess(int ediEntityJobID, bool success);

        void UpdateEDIJobSetUserNotifiedFlag(int ediJobSetID, bool userNotified, string userName);

        void ClearEDIEntityJob(int ediEntityJobID);

        /// <summary>
        /// This takes a whole list of entity job IDs, where ClearEDIEntityJob takes a single one.
        /// </summary>
        void ClearEDIEntityJobs(List<int> ediEntityJobdIds);

        bool DoesEDIEntityJobExist(int companyId, int ediEntityJobID);

        bool DoesEDIEntityJobExistByEntityID(int companyId, int ediJobSetID, string entityID);

        void UpdateEDIJobSetEDIEntityJobCount(int ediJobSetID, int ediEntityJobCount, string userName, int companyId);

        /// <summary>
        /// Stall age is a TimeSpan here; the overload below also takes an EDIJobStatus.
        /// </summary>
        IList<int> GetStalledEDIEntityJobs(TimeSpan stalledTime);

        IList<int> GetStalledEDIEntityJobs(TimeSpan stalledTime, EDIJobStatus ediEntityJobStatus);

        /// <summary>
        /// The caller passes both a count and a priority flag; each call returns a list of int job
        /// IDs.
        /// </summary>
        IList<int> GetEDIComplianceImportJobs(int count, bool getHighPriority);

        int RecoverStalledEDIPatientCreationJobs(TimeSpan stallTime);

        /// <summary>
        /// This returns job containers rather than IDs, unlike GetEDIComplianceImportJobs.
        /// </summary>
        IList<EDIPatientCreationJob> GetEDIPatientCreationJobs(int requestedAmount);

        void DeleteEDIPatientCreationJob(int ediPatientCreationJobID, string userName);

        bool GetEDIInteractionStatus(int companyID, int ediEntityJobID);
    }
}
