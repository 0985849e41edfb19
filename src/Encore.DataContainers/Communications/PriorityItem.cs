/*
 * Flags a patient with the notification kinds that need attention, along with a CriticalDate. The
 * constructor creates an empty Patient, and the setter is private, so callers fill in that Patient
 * instead of replacing it.
 */
using System;
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A patient with the kinds of notification that need attention.
    /// </summary>
    public class PriorityItem
    {
        public PriorityItem()
        {
            Patient = new Patient();
        }

        public Patient Patient { get; private set; }

        /// <summary>
        /// Every flag defaults to false, so an item flags nothing until its flags are set.
        /// </summary>
        public bool HasLowHoursOfUsageNotifications { get; set; }

        public bool HasNotEnoughDaysOfUsageNotifications { get; set; }

        public bool HasAHINotifications { get; set; }

        /// <summary>
        /// Seven measures each have a HasX flag and a separate HasChangeinX flag. The two flags are
        /// independent, so either can be set without the other.
        /// </summary>
        public bool HasChangeinAHINotifications { get; set; }

        public bool HasCMSComplianceNotifications { get; set; }

        public bool HasLeakNotifications { get; set; }

        public bool HasClearAirwayApneaIndexNotifications { get; set; }

        public bool HasChangeinClearAirwayApneaIndexNotifications { get; set; }

        public bool HasPeriodicBreathingNotifications { get; set; }

        public bool HasChangeinPeriodicBreathingNotifications { get; set; }

        public bool HasPatientTriggeredBreathNotifications { get; set; }

        public bool HasChangeinPatientTriggeredBreathNotifications { get; set; }

        public bool HasRespiratoryRateNotifications { get; set; }

        public bool HasChangeinRespiratoryRateNotifications { get; set; }

        public bool HasTidalVolumeNotifications { get; set; }

        public bool HasChangeinTidalVolumeNotifications { get; set; }

        public bool HasMinuteVentilationNotifications { get; set; }

        public bool HasChangeinMinuteVentilationNotifications { get; set; }

        public bool HasExcessivePressureNotifications { get; set; }

        public bool HasIssueDeviceNotifications { get; set; }

        public bool HasOximetryDataAvailableNotifications { get; set; }

        /// <summary>
        /// This is non-nullable and reads DateTime.MinValue until set.
        /// </summary>
        public DateTime CriticalDate { get; set; }
    }
}
