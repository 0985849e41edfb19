namespace Encore.DataContainers
{
    /// <summary>
    /// The office column an external office search matches; sent by name.
    /// </summary>
    public enum OfficeSearchType
    {
        Name,
        City,
        State,
        PostalCode
    }
}
