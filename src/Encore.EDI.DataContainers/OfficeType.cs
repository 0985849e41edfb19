namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// Office kinds; no names are declared, so values are plain numbers.
    /// </summary>
    public enum OfficeType
    {
    }
}
