namespace Encore.DataContainers.Communications
{
    public class ReminderGroup
    {
        public int ID { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Whether the group is applied to new patients.
        /// </summary>
        public bool AutoCreate { get; set; }
    }
}
