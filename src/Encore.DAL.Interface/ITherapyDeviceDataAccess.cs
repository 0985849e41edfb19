/*
 * Declares data access for therapy device downloads and the records around them. Writes cover
 * summarized and raw therapy data, smart card and UDF download statistics, questionnaire scores,
 * diagnostics, device status, trial expirations and performance checks. Reads cover company,
 * firmware, session and device details. Callers pass patient, company, interaction or
 * serial-number keys on each call. Some writes chain through IDs: one insert returns an ID, and a
 * later insert takes it as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.Exception;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Encore.DAL.Interface
{
    public interface ITherapyDeviceDataAccess
    {
        IDictionary<string, bool> GetDeviceCapableFlagsForPatient(string deviceCode, int patientID);
        string GetPatientDeviceFirmware(string deviceCode, int patientID);
        List<InteractionsSearchResult> GetTherapyDataInteractionsByPatient(int patientID, DateTime? startDate, DateTime? endDate);
        bool InsertTherapyDeviceData(int companyID, DownloadInfo dl, PatientSummarizedTherapyData pstd, byte[] rawTherapyData, StoredTherapyDataTypes dataType, SortedList<DateTime, HealthStats> healthStats);
        /// <summary>
        /// Takes the same data as InsertTherapyDeviceData, with an out insertTimeOut flag placed
        /// after pstd, so callers get a timeout indication alongside the bool result.
        /// </summary>
        bool InsertEDITherapyDeviceData(int companyID, DownloadInfo dl, PatientSummarizedTherapyData pstd, out bool insertTimeOut, byte[] rawTherapyData, StoredTherapyDataTypes dataType, SortedList<DateTime, HealthStats> healthStats);
        int GetCompanyIDWithDeviceSerialNumber(string serialNumber);
        int GetCompanyIDWithPatientId(int patientId);
        /// <summary>
        /// The two overloads return the latest unsigned session ID for a device serial number; one
        /// is keyed by patient Guid and the other by int patient ID.
        /// </summary>
        uint GetLatestPatientAppSessionIdBySerial(Guid patientGuid, string deviceSerialNumber);
        uint GetLatestPatientAppSessionIdBySerial(int patientID, string deviceSerialNumber);
        int GetCompanyIDWithInteractionId(int interactionId);
        bool InsertSmartCardDownloadStatistics(int interactionID, int patientID, string deviceModelNumber, string deviceSerialNumber, byte[] smartCardImage, int discardedRawBadChecksumCount, int discardedRawDuplicateTimeStampCount, int profileSessionsCount, int trendSessionsCount, int goodTherapySessionsCount, int discardedTherapySessionsCount, InvalidSmartcardFormatException.SmartCardDownloadFailureReasons failureReason);
        /// <summary>
        /// companyID and both dates are nullable here, as in GetInvalidUDFDownloadsByCompany.
        /// </summary>
        IList<SmartCardDownloadStatistics> GetInvalidSmartCardsByCompany(int? companyID, DateTime? startDate, DateTime? endDate);
        SmartCardDownloadStatistics GetInvalidSmartCardsByID(int InvalidSmartCardID);
        /// <summary>
        /// The new record's ID comes back through invalidUDFDownloadID, which is the key
        /// InsertInvalidUDFReason takes, so a caller has it only after this call. modemEncoreID may
        /// be omitted, and then it is null.
        /// </summary>
        bool InsertInvalidUDFDownload(int patientID, int interactionID, string deviceModelNumber, string deviceSerialNumber, string deviceFirmwareVersion, byte[] udfDownloadImage, UDFDownloadFailureReasons failureReason, int udfSessionCount, out int invalidUDFDownloadID, string modemEncoreID = null);
        bool InsertInvalidUDFReason(int invalidUDFDownloadID, UDFParserErrorType udfError);
        IList<InvalidUDFDownload> GetInvalidUDFDownloadsByCompany(int? companyID, DateTime? startDate, DateTime? endDate);
        InvalidUDFDownload GetInvalidUDFDownloadByID(int InvalidUDFDownloadID);
        IList<UDFParserErrorType> GetInvalidUDFDownloadErrorsByID(int InvalidUDFDownloadID);
        /// <summary>
        /// Converts between the container TransportTypes and the DAL-side DalTransportTypes.
        /// mapTransportType and MapDalTransportType go in opposite directions, even though their
        /// capitalization differs.
        /// </summary>
        DalTransportTypes mapTransportType(TransportTypes transportType);
        TransportTypes MapDalTransportType(DalTransportTypes dalTransportType);
        /// <summary>
        /// Converts DeviceDataSource to DalDeviceDataSource; the reverse mapping is declared on the
        /// reporting ITherapyDataAccess.
        /// </summary>
        DalDeviceDataSource mapDeviceDataSource(DeviceDataSource dataSource);
        IList<int> GetSuspectDownloadCandidatesByTime(int patientId, DateTime start, DateTime end);
        void InsertFosqScore(int patientID, int interactionID, double score);
        void InsertShortFosqScore(int patientID, int interactionID, double score);
        void InsertEssScore(int patientID, int interactionID, int score);
        /// <summary>
        /// Returns an int ID; the score inserts above and insertQuestionnaire each take an int
        /// interactionID.
        /// </summary>
        int InsertQuestionnairesInteraction(int companyID, InteractionTypes interactionType, int patientID, Guid interactionGUID, DateTime interactionDate);
        void insertQuestionnaire(int patientID, QuestionnaireData q, int interactionID);
        bool InsertDeviceDiagnostics(DownloadInfo dl);
        bool InsertDeviceStatus(DeviceStatusDataContainer deviceStatus);
        bool InsertBiLevelTrialExpiration(int patientID, DateTime expirationDate);
        DateTime GetBiLevelTrialExpirationByPatient(int patientID);
        DeviceStatusDataContainer GetDeviceStatusBySerialNumber(string serialNumber);
        /// <summary>
        /// Returns in one call, through two out parameters, the same types that
        /// GetDeviceStatusBySerialNumber and GetBiLevelTrialExpirationByPatient return separately.
        /// </summary>
        void GetAllDeviceTrialStatusData(string serialNumber, int patientID, out DeviceStatusDataContainer trialStatus, out DateTime biLevelExpirationDate);
        /// <summary>
        /// The result is nullable, so callers must handle null as well as a date.
        /// </summary>
        DateTime? GetDeviceMessagesClearedBySerial(string deviceSerialNumber);
        DevicePerformanceCheckInteractionData GetDevicePerformanceCheckByInteractionID(int interactionID);
        /// <summary>
        /// The result is a nullable byte, so callers must handle null as well as a sequence number.
        /// </summary>
        byte? GetLatestDevicePerformanceCheckSequenceNumberByPatientID(int patientID);
        /// <summary>
        /// Builds a performance-check container from a DataTable the caller already holds, instead
        /// of reading by key like GetDevicePerformanceCheckByInteractionID.
        /// </summary>
        DevicePerformanceCheckInteractionData LoadDevicePerformanceCheck(DataTable dt);
        bool InsertDevicePerformanceCheckData(DevicePerformanceCheckInteractionData performanceCheckData);
        /// <summary>
        /// This overload also takes a userName alongside the performance-check data.
        /// </summary>
        bool InsertDevicePerformanceCheckData(DevicePerformanceCheckInteractionData performanceCheckData, string userName);
        /// <summary>
        /// Looks up by patient within a start and end time, while GetDeviceModel looks up by
        /// interaction ID.
        /// </summary>
        DeviceData GetLastDeviceModel(int patientId, DateTime startTime, DateTime endTime);
        DeviceData GetDeviceModel(int interactionId);
    }
}
