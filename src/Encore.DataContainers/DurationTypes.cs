namespace Encore.DataContainers
{
    /// <summary>
    /// The unit of a reminder's recurrence.
    /// </summary>
    public enum DurationTypes
    {
        Days = 1,
        Weeks = 2,
        Months = 3
    }
}
