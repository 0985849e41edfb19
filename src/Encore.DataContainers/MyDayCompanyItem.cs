/*
 * Carries one MyDay notification's values with no behaviour of its own; unset properties keep
 * their type defaults, such as false and DateTime.MinValue.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A company notification shown in MyDay.
    /// </summary>
    public class MyDayCompanyItem
    {
        public int ID { get; set; }

        /// <summary>
        /// Holds the enum's zero value until assigned.
        /// </summary>
        public MyDayNavItemType NavType { get; set; }

        public DateTime Date { get; set; }

        public string Text { get; set; }

        public bool Acknowledged { get; set; }

        public bool Deleted { get; set; }
    }
}
