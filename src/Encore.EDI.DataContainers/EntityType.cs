namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// The kind of an imported entity, stored as its number (MappedEntityTypeID, EDIEntityTypeID).
    /// </summary>
    public enum EntityType
    {
        Patient = 7
    }
}
