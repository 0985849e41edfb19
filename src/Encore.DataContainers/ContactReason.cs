namespace Encore.DataContainers
{
    /// <summary>
    /// Why a patient was contacted (column ContactReasonID).
    /// </summary>
    public class ContactReason
    {
        public int ID { get; set; }

        public string Description { get; set; }
    }
}
