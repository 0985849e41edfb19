/*
 * A note from one user Guid to another, with an int NoteType, text, a creation time and a string
 * EntityID.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Reminder
{
    public class NoteDT
    {
        public int NoteType { get; set; }

        public Guid ToUserGuid { get; set; }

        public Guid FromUserGuid { get; set; }

        public string NoteText { get; set; }

        public DateTime DateCreated { get; set; }

        public string EntityID { get; set; }
    }
}
