namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A reminder of a reminder group: its text and when it falls due.
    /// </summary>
    public class ReminderTemplate
    {
        public int TemplateID { get; set; }

        public int Number { get; set; }

        public string Text { get; set; }

        public int Interval { get; set; }

        public ReminderIntervalType IntervalType { get; set; }
    }
}
