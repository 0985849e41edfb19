namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic
{
    /// <summary>
    /// The signal a waveform channel holds (column PeriodicChannelTypeID).
    /// </summary>
    public enum PeriodicChannelTypes
    {
        Unknown = 0,
        Flow = 1,
        Pressure = 2,
        Leak = 3
    }
}
