namespace Encore.DataContainers
{
    /// <summary>
    /// The mode a therapy device runs in (column UnitModeID).
    /// </summary>
    public enum UnitModes
    {
        Unknown = 0,
        CPAP = 1,
        AutoCPAP = 2,
        BiLevel = 3,
        AutoBiLevel = 4
    }
}
