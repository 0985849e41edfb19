namespace Encore.DataContainers
{
    /// <summary>
    /// A MyDay navigation entry as shown: Value is the MyDayNavItemType name.
    /// </summary>
    public class MyDayNavDataItem
    {
        public string Value { get; set; }

        public int UnreadCount { get; set; }
    }
}
