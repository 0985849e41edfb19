namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The column a modem notification search filters on.
    /// </summary>
    public enum ModemNotificationSearchType
    {
        None,
        EncoreID,
        DateCreated
    }
}
