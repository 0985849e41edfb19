/*
 * A reminder to contact a patient, with its due, completion and update dates, an Increment and
 * DurationType pair, and the id of its creator. The constructor sets Patient to an empty Patient,
 * but the setter is public, so it can be replaced.
 */
using System;
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A reminder to contact a patient.
    /// </summary>
    public class Reminder
    {
        public Reminder()
        {
            Patient = new Patient();
        }

        public int ReminderId { get; set; }

        public Guid ReminderGUID { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime DueDate { get; set; }

        public bool Completed { get; set; }

        public string ReminderText { get; set; }

        /// <summary>
        /// This is non-nullable, so it reads DateTime.MinValue unless it is set, whatever the value
        /// of Completed.
        /// </summary>
        public DateTime CompletedDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public short Increment { get; set; }

        public DurationTypes DurationType { get; set; }

        public bool Deleted { get; set; }

        public int CreatedById { get; set; }

        public Patient Patient { get; set; }

        public string PatientUUID { get; set; }
    }
}
