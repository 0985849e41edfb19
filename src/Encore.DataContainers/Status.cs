namespace Encore.DataContainers
{
    /// <summary>
    /// Which MyDay items a query covers: the unread ones or all not deleted.
    /// </summary>
    public enum Status
    {
        Unread,
        All,
        Pending,
        Completed
    }
}
