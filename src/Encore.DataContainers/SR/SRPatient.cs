/*
 * Pairs a patient's integer id with the patient's GUID.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRPatient
    {
        public int PatientID { get; set; }

        public Guid PatientGUID { get; set; }
    }
}
