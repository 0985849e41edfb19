namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// The layout an EDI entity list item is serialized in.
    /// </summary>
    public enum EncoreListItemSerializationVersion
    {
        Version1 = 1,
        Version2 = 2
    }
}
