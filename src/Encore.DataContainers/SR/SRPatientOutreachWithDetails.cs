/*
 * Adds to a patient outreach whether it led to an order, the patient's answers as nullable flags,
 * and how many attempts were made.
 */
namespace Encore.DataContainers.SR
{
    public class SRPatientOutreachWithDetails : SRPatientOutreach
    {
        public bool ResultedInOrder { get; set; }

        public bool? ClinicalNotification { get; set; }

        public bool? KitRequest { get; set; }

        public bool? PatientInfoChanged { get; set; }

        public bool? StoppedUsingDevice { get; set; }

        public int NumberOfAttempts { get; set; }

        public bool? PhysicianAppointment { get; set; }
    }
}
