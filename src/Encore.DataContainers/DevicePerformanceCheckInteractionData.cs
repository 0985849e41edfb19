namespace Encore.DataContainers
{
    /// <summary>
    /// A performance check of a patient's device.
    /// </summary>
    public class DevicePerformanceCheckInteractionData : InteractionData
    {
        public DevicePerformanceCheckInteractionData()
        {
            InteractionType = InteractionTypes.PerformanceCheck;
        }

        public DalTransportTypes? DownloadSource { get; set; }
    }
}
