namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic
{
    /// <summary>
    /// One recorded signal of a session; PeriodicChannel and CompressedChannel are its kinds.
    /// </summary>
    public abstract class Channel
    {
    }
}
