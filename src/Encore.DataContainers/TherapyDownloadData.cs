using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A download of therapy data from a device.
    /// </summary>
    public class TherapyDownloadData : InteractionData
    {
        public DateTime FirstSessionTime { get; set; }

        public DateTime LastSessionTime { get; set; }

        public bool Suspect { get; set; }

        public bool ComplianceDataComplete { get; set; }
    }
}
