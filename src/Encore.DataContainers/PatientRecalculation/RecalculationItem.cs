/*
 * Describes one patient entry in the recalculation queue. It holds the queue id, the precedence
 * and which attempt this is, the company, the recalculation kind, the start and end times, and
 * whether the entry is locked.
 */
using System;

namespace Encore.DataContainers.PatientRecalculation
{
    /// <summary>
    /// One patient waiting in the recalculation queue.
    /// </summary>
    public class RecalculationItem
    {
        public long QueueID { get; set; }

        public int Precedence { get; set; }

        public int PatientID { get; set; }

        public int CompanyID { get; set; }

        /// <summary>
        /// Held as a plain int; it is not converted to RecalculationTypes here.
        /// </summary>
        public int RecalculationTypeID { get; set; }

        public int RecalculationAttempt { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public bool Locked { get; set; }
    }
}
