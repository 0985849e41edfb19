namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of a patient contact (column PatientContactTypeID).
    /// </summary>
    public class ContactType
    {
        public int ID { get; set; }

        public string Description { get; set; }
    }
}
