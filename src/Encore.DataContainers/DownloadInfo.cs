using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Encore.DataContainers
{
    /// <summary>
    /// A device download on its way into the database: its interaction, patient, data and diagnostics.
    /// </summary>
    public class DownloadInfo
    {
        public int InteractionId { get; set; }

        public Guid InteractionGuid { get; set; }

        public int PatientId { get; set; }

        public DateTime InteractionDate { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public Guid CreatedByGuid { get; set; }

        public PatientTherapyDeviceData PTD { get; set; }

        public IList<DeviceDiagnostic> DeviceDiagnostics { get; set; }
    }
}
