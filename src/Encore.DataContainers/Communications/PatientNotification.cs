/*
 * Notification about a patient, with flags for each area, acknowledgement state and deletion
 * state. The constructor creates an empty Patient, and the setter is private, so callers fill in
 * that Patient instead of replacing it.
 */
using System;
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A notification about a patient.
    /// </summary>
    public class PatientNotification : Notification
    {
        public PatientNotification()
        {
            Patient = new Patient();
        }

        public Patient Patient { get; private set; }

        public bool DisplayCompliance { get; set; }

        public bool HealthFlag { get; set; }

        public bool UsageFlag { get; set; }

        public bool PrescriptionFlag { get; set; }

        public bool DeviceFlag { get; set; }

        public bool QuestionnaireFlag { get; set; }

        public bool CMSComplianceAchievedFlag { get; set; }

        public bool MessageFlag { get; set; }

        public bool OximetryDataAvailableFlag { get; set; }

        public bool Acknowledged { get; set; }

        /// <summary>
        /// This is non-nullable, so it reads DateTime.MinValue until set, even while Acknowledged
        /// is false.
        /// </summary>
        public DateTime DateAcknowledged { get; set; }

        public bool Deleted { get; set; }
    }
}
