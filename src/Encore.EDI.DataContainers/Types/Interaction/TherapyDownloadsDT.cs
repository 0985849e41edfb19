/*
 * Batches downloads for one patient Guid; each DownloadDT also carries its own PatientGuid.
 */
using System;
using System.Collections.Generic;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class TherapyDownloadsDT
    {
        public List<DownloadDT> Downloads { get; set; }

        public Guid PatientGuid { get; set; }
    }
}
