namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    /// <summary>
    /// The statistics kept in HealthStatsV3.Stats.
    /// </summary>
    public enum HealthNotificationStatistics
    {
        GreaterThanOrEqualFourHours
    }
}
