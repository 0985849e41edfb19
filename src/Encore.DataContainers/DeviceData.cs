namespace Encore.DataContainers
{
    /// <summary>
    /// A therapy device as identified by a download.
    /// </summary>
    public class DeviceData
    {
        public string SerialNumber { get; set; }

        public string Model { get; set; }

        public string Description { get; set; }

        public DeviceType Type { get; set; }

        public string DeviceFirmwareVersion { get; set; }
    }
}
