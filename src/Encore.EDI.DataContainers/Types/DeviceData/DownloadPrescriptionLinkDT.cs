using System;

namespace Encore.EDI.DataContainers.Types.DeviceData
{
    /// <summary>
    /// Pairs a download's GUID with a prescription's GUID.
    /// </summary>
    public class DownloadPrescriptionLinkDT
    {
        public Guid DownloadGUID { get; set; }

        public Guid PrescriptionGUID { get; set; }
    }
}
