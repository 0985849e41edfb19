/*
 * Holds the total and unread item counts for one MyDay navigation type.
 */
namespace Encore.DataContainers
{
    public class MyDayItemDetailCount
    {
        public MyDayNavItemType NavType { get; set; }

        public int TotalCount { get; set; }

        public int UnreadCount { get; set; }
    }
}
