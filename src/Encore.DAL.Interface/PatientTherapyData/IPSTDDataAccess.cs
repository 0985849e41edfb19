/*
 * Declares storage of summarized therapy data per patient. It covers loading for a date range,
 * saving and deleting, updating per-day aggregates, suspect data and downloads, and reading health
 * statistics and usage endpoints.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Encore.DAL.Interface.PatientTherapyData
{
    public interface IPSTDDataAccess
    {
        /// <summary>
        /// startOfDayHour and timeZoneOffset go in with the date range, download date ranges come
        /// back through an out list, and includeSuspectDays is false when omitted.
        /// </summary>
        bool LoadByDateRange(int patientID, DateTime begin, DateTime end, int startOfDayHour, double timeZoneOffset, out PatientSummarizedTherapyData pstd, out IList<DownloadDateRange> downloadDateRanges, bool includeSuspectDays = false);
        bool Save(int patientId, PatientSummarizedTherapyData pstd, SortedList<DateTime, HealthStats> healthStats);
        bool Save(int patientId, PatientSummarizedTherapyData pstd);
        void DeletePSTDByPatient(int patientId);
        void DeleteAggregateDastaByPatient(int patientId);
        bool UpdateDownload(int interactionId, int patientId, short? lastUnitModeID);
        bool UpdateSuspectData(int? interactionID, int patientID, int companyID, SuspectTherapyData suspectData, PatientSummarizedTherapyData pstd);
        bool UpdateAggregateData(int patientId, SortedList<DateTime, SummarizedDay> days);
        /// <summary>
        /// Returns the stats keyed by date, plus a set of dates through missingStatDays.
        /// </summary>
        SortedList<DateTime, HealthStats> GetHealthStatsForDateRange(int patientID, DateTime startDate, DateTime endDate, out HashSet<DateTime> missingStatDays);
        bool InsertHealthStats(int patientID, SortedList<DateTime, HealthStats> healthStats);
        /// <summary>
        /// Returns two dates and a dlOutOfRange flag through out parameters, computed from the
        /// download span and an additionalDays count.
        /// </summary>
        void GetTherapyDayEndPoints(int patientID, DateTime downloadStart, DateTime downloadEnd, int additionalDays, out DateTime startDate, out DateTime endDate, out bool dlOutOfRange);
        DateTime GetLastDayOfUsage(int patientID);
        /// <summary>
        /// Nullable counterpart of GetLastDayOfUsage, so callers can receive null instead of a
        /// DateTime.
        /// </summary>
        DateTime? GetLastDayOfUsageNullable(int patientID);
    }
}
