namespace Encore.DataContainers.Security
{
    /// <summary>
    /// What a user may see of a patient's data (column AccessLevelID).
    /// </summary>
    public enum AccessLevelTypes
    {
        None = 0
    }
}
