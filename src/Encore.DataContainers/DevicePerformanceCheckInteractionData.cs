using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.PerformanceCheck;

namespace Encore.DataContainers
{
    /// <summary>
    /// A device performance check with the codes the device reported.
    /// </summary>
    public class DevicePerformanceCheckInteractionData : InteractionData
    {
        public DevicePerformanceCheckInteractionData()
        {
            PerformanceCodes = new List<PerformanceCheckCodeRaw>();
        }

        public int InteractionCompanyID { get; set; }

        public DalTransportTypes? DownloadSource { get; set; }

        public List<PerformanceCheckCodeRaw> PerformanceCodes { get; set; }
    }
}
