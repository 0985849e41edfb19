using System;
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A note on a patient, written by its author.
    /// </summary>
    public class Note
    {
        public int Id { get; set; }

        public Guid NoteGuid { get; set; }

        public int PatientId { get; set; }

        public string Text { get; set; }

        public NoteType Type { get; set; }

        public Person Author { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
