/*
 * Holds one clinician's patient together with a flag for each kind of notification the patient
 * has, plus their active state and any late reminder. The constructor sets the patient id and
 * GUID, and both can be read but not changed from outside. Every other value is set afterward
 * through its setter. So every notification flag starts false, LateReminderID starts at 0, and the
 * names and reminder type start null until a caller sets them.
 */
using System;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A patient of a clinician with the alerts the patient has.
    /// </summary>
    public class PatientBrief
    {
        public PatientBrief(int patientId, Guid personGuid)
        {
            PatientID = patientId;
            PersonGUID = personGuid;
        }

        /// <summary>
        /// Read-only from outside; only the constructor assigns it.
        /// </summary>
        public int PatientID { get; private set; }

        public Guid PersonGUID { get; private set; }

        public string FirstName { get; set; }

        /// <summary>
        /// Each Has… flag is independent; nothing here combines them or keeps them consistent with
        /// one another.
        /// </summary>
        public bool HasAHINotification { get; set; }

        public bool HasCMSComplianceNotifications { get; set; }

        public bool HasChangeinAHINotifications { get; set; }

        public bool HasChangeinClearAirwayApneaIndexNotifications { get; set; }

        public bool HasChangeinPatientTriggeredBreathNotifications { get; set; }

        public bool HasChangeinPeriodicBreathingNotifications { get; set; }

        public bool HasChangeinRespiratoryRateNotifications { get; set; }

        public bool HasChangeinTidalVolumeNotifications { get; set; }

        public bool HasClearAirwayApneaIndexNotification { get; set; }

        public bool HasDiscontinuedTherapy { get; set; }

        public bool HasExcessivePressureNotifications { get; set; }

        public bool HasLeakNotification { get; set; }

        public bool HasLowHoursOfUseNotification { get; set; }

        public bool HasMinuteVentilationNotifications { get; set; }

        public bool HasChangeinMinuteVentilationNotifications { get; set; }

        public bool HasNotEnoughDaysOfUseNotification { get; set; }

        public bool HasOximetryDataAvailableNotification { get; set; }

        public bool HasPatientTriggeredBreathNotifications { get; set; }

        public bool HasPeriodicBreathingNotification { get; set; }

        public bool HasRespiratoryRateNotifications { get; set; }

        public bool HasTidalVolumeNotifications { get; set; }

        public bool IsActive { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Stays 0 unless a caller sets it, so 0 also stands for a brief with no reminder set.
        /// </summary>
        public int LateReminderID { get; set; }

        public string LateReminderType { get; set; }

        public string PatientUUID { get; set; }
    }
}
