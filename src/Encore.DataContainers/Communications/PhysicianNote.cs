/*
 * A Note addressed to a physician.
 */
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A note on a patient to a physician.
    /// </summary>
    public class PhysicianNote : Note
    {
        public PhysicianNote()
            : this(0, NoteType.Physician, null, 0)
        {
        }

        /// <summary>
        /// Sets only the author's id on a new Person and gives Recipient a Physician built on an
        /// empty Person. The type argument is stored as given and is not forced to Physician.
        /// </summary>
        public PhysicianNote(int authorId, NoteType type, string text, int patientId)
        {
            Author = new Person { Id = authorId };
            Type = type;
            Text = text;
            PatientId = patientId;
            Recipient = new Physician(new Person());
        }

        public Physician Recipient { get; set; }
    }
}
