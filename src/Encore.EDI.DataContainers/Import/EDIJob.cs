namespace Encore.EDI.DataContainers.Import
{
    /// <summary>
    /// One entity job of an EDI job set.
    /// </summary>
    public class EDIJob
    {
        public int Id { get; set; }

        public int SetId { get; set; }

        public string EntityId { get; set; }

        public EDIJobStatus Status { get; set; }
    }
}
