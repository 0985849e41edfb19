using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V4
{
    /// <summary>
    /// Summarized sessions keyed by start time and days keyed by day.
    /// </summary>
    public class PatientSummarizedTherapyDataV4
    {
        public PatientSummarizedTherapyDataV4()
        {
            SummarizedSessions = new SortedList<DateTime, SummarizedSession>();
            SummarizedDays = new SortedList<DateTime, SummarizedDay>();
        }

        public SortedList<DateTime, SummarizedSession> SummarizedSessions { get; set; }

        public SortedList<DateTime, SummarizedDay> SummarizedDays { get; set; }

        /// <summary>
        /// Adds the session, replacing one with the same start time.
        /// </summary>
        public void AddSummarizedSession(SummarizedSession session)
        {
            SummarizedSessions[session.Information.StartTime] = session;
        }

        /// <summary>
        /// Adds the day, replacing one with the same date.
        /// </summary>
        public void AddSummarizedDay(SummarizedDay day)
        {
            SummarizedDays[day.Day] = day;
        }
    }
}
