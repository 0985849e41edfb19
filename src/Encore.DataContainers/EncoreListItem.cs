namespace Encore.DataContainers
{
    /// <summary>
    /// An item of a company-maintained list.
    /// </summary>
    public class EncoreListItem : GenericListItem
    {
        public int SortOrder { get; set; }

        public bool Active { get; set; }

        public string ExternalId { get; set; }
    }
}
