namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// Time zones; no names are declared, so values are plain numbers.
    /// </summary>
    public enum TimeZones
    {
    }
}
