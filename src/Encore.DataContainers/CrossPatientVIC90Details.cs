/*
 * Carries one patient's VIC90 row for a cross-patient report: identity, office, setup and
 * interaction dates, primary insurance, the code and its date window, and the compliance figures
 * behind it.
 */
using System;

namespace Encore.DataContainers
{
    public class CrossPatientVIC90Details
    {
        public string PatientID { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientMiddleName { get; set; }

        public string PatientLastName { get; set; }

        public string PatientOffice { get; set; }

        public DateTime PatientSetupDate { get; set; }

        public DateTime InteractionDate { get; set; }

        public string PrimaryInsuranceProvider { get; set; }

        public string PrimaryInsurancePlanName { get; set; }

        public string VIC90Code { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int TotalNumberOfDays { get; set; }

        /// <summary>
        /// Nullable day counts: null means no figure, which differs from zero, and a byte holds at
        /// most 255.
        /// </summary>
        public byte? CompliantDaysIn90DayPeriod { get; set; }

        public byte? DaysWithUsageIn90DayPeriod { get; set; }

        public DateTime? Best30StartDate { get; set; }

        public byte? CompliantDaysIn30DayPeriod { get; set; }

        /// <summary>
        /// Average therapy hours per day over the last 30 and 90 days; null when there is no value.
        /// </summary>
        public float? AverageTherapyHoursPerDayOverLast30 { get; set; }

        public float? AverageTherapyHoursPerDayOverLast90 { get; set; }
    }
}
