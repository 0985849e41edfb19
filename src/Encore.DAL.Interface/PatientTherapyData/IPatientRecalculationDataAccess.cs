/*
 * Declares the patient recalculation queue and the patient tables tied to recalculation. Jobs are
 * queued per patient, office or company with a precedence and a type. They are fetched in batches,
 * checked for status, and unlocked, retried or deleted by long queue ID. The DataTable get and
 * update pairs let a caller read a patient's sessions, waveforms, day storage, split-day storage
 * and repository rows, change them, and write them back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Encore.DataContainers.PatientRecalculation;

namespace Encore.DAL.Interface.PatientTherapyData
{
    public interface IPatientRecalculationDataAccess
    {
        IList<RecalculationItem> GetPatientRecalculationQueueItems(int getJobs, int priority);
        /// <summary>
        /// Status comes back through four out values, and getPlaceInQueue says whether placeInQueue
        /// is wanted. The ByType variant adds a RecalculationTypes argument.
        /// </summary>
        void GetPatientRecalculationStatus(int patientId, bool getPlaceInQueue, out bool isRecalculating, out long placeInQueue, out bool isLocked, out long queueId);
        void GetPatientComplianceRecalculationStatus(int patientId, bool getPlaceInQueue, out bool isRecalculating, out long placeInQueue, out bool isLocked, out long queueId);
        void GetPatientRecalculationStatusByType(int patientId, bool getPlaceInQueue, RecalculationTypes recalcType, out bool isRecalculating, out long placeInQueue, out bool isLocked, out long queueId);
        /// <summary>
        /// The timeout is given in hours as an int.
        /// </summary>
        IList<RecalculationItem> GetStalledRecalculationJobs(int timeOutInHours);
        bool GetOfficeRecalculationStatus(int officeId, out bool isRecalculating, out int percentComplete);
        /// <summary>
        /// Returns a long queue ID, the same type that DeleteRecalculationQueueItem,
        /// UnlockRecalculationQueueItems and the retryQueueId of InsertFailedPatientRecalculation
        /// take. startTime, endTime and recalculationAttempt may be null.
        /// </summary>
        long AddPatientToRecalculationQueue(int precedence, int patientId, RecalculationTypes type, DateTime? startTime, DateTime? endTime, int? recalculationAttempt);
        void AddPatientsByOfficeToRecalculationQueue(int precedence, int officeId, RecalculationTypes type);
        void AddPatientsByCompanyToRecalculationQueue(int precedence, int companyId, RecalculationTypes type);
        void InsertFailedPatientRecalculation(RecalculationItem item, long retryQueueId);
        void DeleteRecalculationQueueItem(long queueId);
        /// <summary>
        /// Returns the compliance quick score and a nullable usage date through out parameters.
        /// </summary>
        void RecalculatePatientSummarizedDataByPatient(int patientId, out int complianceQuickScore, out DateTime? usageAsOfDate);
        bool UnlockRecalculationQueueItems(IList<long> queueIds);
        bool GetDeviceSessionsByPatient(int PatientID, out DataTable deviceSessions);
        bool GetWaveFormsByPatientID(int patientID, out DataTable waveForms);
        bool GetTherapyDayStorageByPatientID(int patientID, out DataTable therapyDayStorage);
        bool GetTherapySplitDayStorageByPatientID(int patientID, out DataTable therapySplitDayStorage);
        /// <summary>
        /// This is the only table getter here that also takes a companyID.
        /// </summary>
        bool GetTherapyDataRepositoryByPatientID(int patientID, int companyID, out DataTable therapyDataRespository);
        bool UpdateTherapyDayStorage(DataTable therapyDayStorage);
        bool UpdateTherapySplitDayStorage(DataTable therapySplitDayStorage);
        bool UpdateTherapyDataRepository(DataTable therapyDataRepository);
        bool UpdateWaveForms(DataTable waveForms);
        bool UpdateDeviceSessions(DataTable deviceSessions);
        bool DeleteInteraction(Guid interactionGUID, string userName, int companyID);
        bool MoveInteractionReminder(Guid oldInteractionGUID, int newInteractionID, int companyID);
        /// <summary>
        /// One overload takes an expiration in days, and the other takes no arguments.
        /// </summary>
        void CleanSummarizedDataCache(int summarizedCacheExpirationInDays);
        void CleanSummarizedDataCache();
    }
}
