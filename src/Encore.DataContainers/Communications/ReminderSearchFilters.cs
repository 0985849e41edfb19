namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// Which date or name a reminder search filters on (sent by name as @FilterType).
    /// </summary>
    public enum ReminderSearchFilters
    {
        DueDate,
        CreationDate,
        PatientName
    }
}
