using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD
{
    /// <summary>
    /// A stored download: deserialized into PTD when its format is known, else the raw bytes.
    /// </summary>
    public class PatientTherapyDeviceDataRaw
    {
        public int InteractionID { get; set; }

        public StoredTherapyDataTypes StoredTherapyDataType { get; set; }

        public PatientTherapyDeviceData PTD { get; set; }

        public byte[] RawTherapyData { get; set; }

        public TransportTypes TransportType { get; set; }

        public string SerialNumber { get; set; }

        public string ModelNumber { get; set; }

        public string DeviceFirmwareVersion { get; set; }

        public bool DownloadIsSuspect { get; set; }
    }
}
