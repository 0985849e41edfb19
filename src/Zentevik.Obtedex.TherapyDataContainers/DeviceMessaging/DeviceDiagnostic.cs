using System;

namespace Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging
{
    /// <summary>
    /// A diagnostic event a device logged.
    /// </summary>
    public class DeviceDiagnostic
    {
        public DateTime Timestamp { get; set; }

        public int Code { get; set; }

        public int Category { get; set; }

        public byte[] Data { get; set; }
    }
}
