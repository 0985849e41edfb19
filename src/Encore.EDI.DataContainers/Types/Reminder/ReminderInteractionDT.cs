/*
 * Links one reminder Guid to one interaction Guid, with the Guid of whoever created the link.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Reminder
{
    public class ReminderInteractionDT
    {
        public Guid InteractionGuid { get; set; }

        public Guid ReminderGuid { get; set; }

        public Guid CreatedBy { get; set; }
    }
}
