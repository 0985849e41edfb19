/*
 * Reads and updates a patient's therapy and compliance data: excluded days, usage time, usage and
 * quick scores, the best 30-day period, phone-in and ComplianceVIC and ComplianceVIC90 interaction
 * data, and suspect resets. Most compliance inserts come in pairs, with and without a user name.
 * The dates of a patient's first and last modem calls and therapy come back through four nullable
 * out values.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    public interface IPatientTherapyDataDataAccess
    {
        /// <summary>
        /// ExcludeDay and IncludeDay are a pair taking the same patient and date arguments.
        /// </summary>
        void ExcludeDay(int patientID, DateTime date);
        void IncludeDay(int patientID, DateTime date);
        IList<DateTime> GetInactiveDaysByPatient(int patientID);
        IList<DateTime> GetWaveFormDataDaysByPatient(int patientID);
        PatientCompliance GetPatientCompliance(int patientID);
        IList<TherapyData> GetAvailableTherapyData(int patientID);
        TimeSpan GetUsageTime(int patientId);
        /// <summary>
        /// Adds sleepZoneOffset as an int and tzOffset as a double to the plain GetUsageTime
        /// lookup.
        /// </summary>
        TimeSpan GetUsageTimeWithSleepZone(int patientId, int sleepZoneOffset, double tzOffset);
        /// <summary>
        /// The score and day arguments are nullable, so callers can pass null for values they do
        /// not have.
        /// </summary>
        void UpdateUsageScore(int patientId, int? usageScore, int? usageDays, string username);
        /// <summary>
        /// companyID is an optional parameter defaulting to null, so calls can leave it out.
        /// </summary>
        void UpdateQuickAndUsageScores(int patientId, int? usagePercentage, int? totalDaysUsageScore, int? quickScore, string username, int? companyID = null);
        /// <summary>
        /// Takes the period's start and end dates plus a float CMS compliance percent.
        /// </summary>
        void UpdateBest30DayPeriod(int patientId, DateTime startDate, DateTime endDate, float cmsCompliancePercent);
        DateTime? GetLastComplianceDate(int patientID);
        /// <summary>
        /// All four results are nullable outs, so each can come back without a value.
        /// </summary>
        void GetPatientTherapyDataEndPoints(int patientID, out DateTime? firstModemCall, out DateTime? lastModemCall, out DateTime? firstTherapyDate, out DateTime? lastTherapyDate);
        void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata);
        void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata, string userName);
        void InsertComplianceVIC90Data(ComplianceVIC90InteractionData complianceVIC90data);
        void InsertComplianceVIC90Data(ComplianceVIC90InteractionData complianceVIC90data, string userName);
        void InsertPhoneInData(PhoneInComplianceInteractionData picd);
        void InsertPhoneInData(PhoneInComplianceInteractionData picd, string userName);
        PhoneInComplianceInteractionData GetPhoneInData(int patientID);
        PhoneInComplianceInteractionData GetPhoneInDataByInteraction(int interactionID);
        ComplianceVICInteractionData GetComplianceVICDataByInteraction(int interactionID);
        ComplianceVICInteractionData GetComplianceVICDataByPatient(int patientID);
        ComplianceVIC90InteractionData GetComplianceVIC90DataLatestByPatient(int patientID);
        ComplianceVIC90InteractionData GetComplianceVIC90DataByInteraction(int interactionID);
        /// <summary>
        /// Takes both a patient and an interaction id and returns a list rather than one record.
        /// </summary>
        IList<ComplianceVIC90InteractionData> GetComplianceVIC90DataCurrentAndPreviousByInteraction(int patientID, int interactionID);
        /// <summary>
        /// Overloaded with and without a user name.
        /// </summary>
        void UpdateAllPatientSummarizedData(int patientId, string userName);
        void UpdateAllPatientSummarizedData(int patientId);
        /// <summary>
        /// The detail inserts take a company id and user name alongside the interaction data.
        /// </summary>
        void InsertPhoneInDataDetails(PhoneInComplianceInteractionData picd, int companyID, string username);
        void InsertComplianceVICDetails(ComplianceVICInteractionData civd, int companyID, string username);
        DateTime? GetFirstComplianceDateByPatient(int patientID);
        DateTime? GetFirstUsageDateByPatient(int patientID);
        bool IsPatientTherapyInteractionComplete(int interactionID);
        /// <summary>
        /// Arguments run target patient first, then source patient, then the interaction.
        /// </summary>
        void ReassignPatientDownloadCompliance(int toPatientId, int fromPatientId, int interactionId);
        void ResetSuspects(int patientId);
        /// <summary>
        /// Narrows ResetSuspects to the given start and end time.
        /// </summary>
        void ResetSuspectsByDateRange(int patientId, DateTime startTime, DateTime endTime);
        bool IsCMSComplianceTestRequired(int patientId);
        bool IsOximetryDataAvailable(int patientId);
    }
}
