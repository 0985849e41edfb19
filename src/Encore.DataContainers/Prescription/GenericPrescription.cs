using System;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A prescription of any kind as listed for a patient.
    /// </summary>
    public class GenericPrescription : PrescriptionData
    {
        public GenericPrescription(InteractionTypes interactionType)
            : base(0)
        {
            InteractionType = interactionType;
        }

        public DateTime ExpirationDate { get; set; }
    }
}
