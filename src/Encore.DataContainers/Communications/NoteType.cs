namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The kind of a note, stored as its number (NoteTypeID).
    /// </summary>
    public enum NoteType
    {
        Clinician = 1,
        Physician = 2
    }
}
