namespace Encore.DataContainers.Entity
{
    public enum EntityHierarchyLevel
    {
    }
}
