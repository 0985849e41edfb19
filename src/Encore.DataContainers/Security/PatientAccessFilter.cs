namespace Encore.DataContainers.Security
{
    /// <summary>
    /// Which patients a user sees.
    /// </summary>
    public enum PatientAccessFilter
    {
        Open = 0,
        Office = 1,
        Mine = 2,
        Restricted = 3
    }
}
