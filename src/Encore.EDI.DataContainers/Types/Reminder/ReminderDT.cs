/*
 * A reminder with its text, its due, creation, completion and update times, an int Duration and
 * Increment, and its creator's Guid. CompletedDate is a plain DateTime, so it holds a value even
 * while Completed is false.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Reminder
{
    public class ReminderDT
    {
        public bool Completed { get; set; }

        public DateTime CompletedDate { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime DueDate { get; set; }

        public DateTime LastUpdate { get; set; }

        public string ReminderText { get; set; }

        public string EntityId { get; set; }

        public int Duration { get; set; }

        public int Increment { get; set; }

        public Guid CreatedByGuid { get; set; }

        public bool Deleted { get; set; }
    }
}
