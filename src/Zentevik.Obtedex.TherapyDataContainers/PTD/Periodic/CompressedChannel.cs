namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic
{
    /// <summary>
    /// A sampled signal kept in the device's own compressed encoding.
    /// </summary>
    public class CompressedChannel : Channel
    {
        public PeriodicChannelInfo ChannelInfo { get; set; }

        public byte[] Data { get; set; }
    }
}
