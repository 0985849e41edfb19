namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// Health statistics of one therapy day; each version derives from this.
    /// </summary>
    public abstract class HealthStats
    {
        public abstract int Version { get; }
    }
}
