using System.Collections.Generic;

namespace Encore.DataContainers.Communications
{
    public class ReminderGroup
    {
        public ReminderGroup()
        {
            ReminderTemplates = new List<ReminderTemplate>();
        }

        public int ID { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Whether the group is applied to new patients.
        /// </summary>
        public bool AutoCreate { get; set; }

        public IList<ReminderTemplate> ReminderTemplates { get; private set; }
    }
}
