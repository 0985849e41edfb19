namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// What a reminder template's days offset counts from (column DaysOffsetReferenceID).
    /// </summary>
    public enum ReminderIntervalType
    {
        SetupDate = 1,
        PreviousReminder = 2
    }
}
