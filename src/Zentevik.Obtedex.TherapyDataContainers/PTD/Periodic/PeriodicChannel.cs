namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic
{
    /// <summary>
    /// A signal sampled at a fixed rate.
    /// </summary>
    public class PeriodicChannel : Channel
    {
        public PeriodicChannelInfo ChannelInfo { get; set; }

        public float[] Samples { get; set; }
    }
}
