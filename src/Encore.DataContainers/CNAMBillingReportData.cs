/*
 * Holds a patient's device and modem, the setup and billing-cycle dates, and the usage for the
 * cycle. It is a plain property bag with no checks between its values.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One patient row of the CNAM billing report.
    /// </summary>
    public class CNAMBillingReportData
    {
        public string CompanyName { get; set; }

        public string DeviceSerialNumber { get; set; }

        public string ModemEncoreID { get; set; }

        public string PatientLastName { get; set; }

        public string PatientFirstName { get; set; }

        /// <summary>
        /// These non-nullable dates read as DateTime.MinValue when never set.
        /// </summary>
        public DateTime PatientDateOfBirth { get; set; }

        public DateTime SetupDate { get; set; }

        public DateTime BillingStartDate { get; set; }

        public DateTime CycleStartDate { get; set; }

        public DateTime CycleEndDate { get; set; }

        /// <summary>
        /// TotalUsage, DaysMeetingUsageThreshold and Compliant are stored separately; nothing here
        /// derives Compliant from the other two.
        /// </summary>
        public double TotalUsage { get; set; }

        public int DaysMeetingUsageThreshold { get; set; }

        public bool Compliant { get; set; }

        public string ReimbursementCode { get; set; }

        public string ModelNumber { get; set; }
    }
}
