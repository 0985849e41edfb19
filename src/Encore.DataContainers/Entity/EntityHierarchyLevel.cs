namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The level an entity's setting is stored for (EntityHierarchyLevelID); a lower level inherits the values of
    /// the levels above it.
    /// </summary>
    public enum EntityHierarchyLevel
    {
        Company = 2,
        Office = 3
    }
}
