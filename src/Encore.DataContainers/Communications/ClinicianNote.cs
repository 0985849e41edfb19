/*
 * A Note addressed to a clinician.
 */
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A note on a patient to a clinician.
    /// </summary>
    public class ClinicianNote : Note
    {
        public ClinicianNote()
            : this(0, NoteType.Clinician, null, 0)
        {
        }

        /// <summary>
        /// Sets only the author's id on a new Person and gives Recipient a ClinicalUser built on an
        /// empty Person. The type argument is stored as given and is not forced to Clinician.
        /// </summary>
        public ClinicianNote(int authorId, NoteType type, string text, int patientId)
        {
            Author = new Person { Id = authorId };
            Type = type;
            Text = text;
            PatientId = patientId;
            Recipient = new ClinicalUser(new Person());
        }

        public ClinicalUser Recipient { get; set; }
    }
}
