/*
 * A queued mask prescription for a patient, with queue id, requester, date and equipment.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRPatientMaskPrescription
    {
        public int QueueID { get; set; }

        public string Requestedby { get; set; }

        /// <summary>
        /// PatientID is a Guid here, not an int as in the other SR types.
        /// </summary>
        public Guid PatientID { get; set; }

        public DateTime PrescriptionDate { get; set; }

        public int EquipmentID { get; set; }

        public string EquipmentDesc { get; set; }

        public Guid EquipmentGUID { get; set; }
    }
}
