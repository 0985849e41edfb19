using System;
using Encore.DataContainers.Prescription;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class PrescriptionHistoryDT
    {
        public PrescriptionTypes PrescriptionType { get; set; }

        public DateTime ActionDate { get; set; }
    }
}
