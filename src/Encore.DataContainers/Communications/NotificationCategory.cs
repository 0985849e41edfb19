namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// Whom a notification is for.
    /// </summary>
    public enum NotificationCategory
    {
        None = 0,
        Patient = 1,
        DME = 2,
        Physician = 3
    }
}
