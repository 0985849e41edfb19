using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD
{
    /// <summary>
    /// One download from a therapy device: where it came from, the time it spans and its channels per session.
    /// </summary>
    public class PatientTherapyDeviceData
    {
        public int DownloadInteractionID { get; set; }

        public DeviceDataSource DataSource { get; set; }

        public TransportTypes TransportSource { get; set; }

        public string SerialNumber { get; set; }

        public string ModelNumber { get; set; }

        public string DeviceFirmwareVersion { get; set; }

        public string ModemEncoreID { get; set; }

        public DateTime StartRange { get; set; }

        public DateTime EndRange { get; set; }

        public IList<TherapySession> Sessions { get; set; }

        public IDictionary<uint, List<Channel>> ChannelSets { get; set; }
    }
}
