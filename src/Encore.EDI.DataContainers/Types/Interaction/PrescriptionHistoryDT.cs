using System;
using Encore.EDI.DataContainers.Types.Prescription;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class PrescriptionHistoryDT
    {
        public PrescriptionTypes PrescriptionType { get; set; }

        public int PrescriptionId { get; set; }

        public DateTime ActionDate { get; set; }
    }
}
