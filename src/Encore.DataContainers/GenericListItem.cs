namespace Encore.DataContainers
{
    /// <summary>
    /// An id and its display text, for pick-lists.
    /// </summary>
    public class GenericListItem
    {
        public int DataID { get; set; }

        public string DataValue { get; set; }
    }
}
