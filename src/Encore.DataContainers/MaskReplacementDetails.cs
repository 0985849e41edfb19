/*
 * Holds a patient's contact details, clinician and insurance plan, together with their mask
 * replacement schedule and last mask prescription. Every value is a string except Active. Dates,
 * counts and the interaction id are therefore kept as text, and a caller must parse them.
 */
namespace Encore.DataContainers
{
    public class MaskReplacementDetails
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string HomePhone { get; set; }

        public string Email { get; set; }

        public string ClinicianName { get; set; }

        public string InsuranceName { get; set; }

        public string PlanName { get; set; }

        /// <summary>
        /// The replacement months, the rate and DaysToExpire are text and are never checked or
        /// converted here.
        /// </summary>
        public string MaskReplacementMonths { get; set; }

        public string MaskReplacementRate { get; set; }

        public string LastMaskPrescriptionDate { get; set; }

        public string InteractionID { get; set; }

        public string LastMaskPrescriptionMaskType { get; set; }

        public string DaysToExpire { get; set; }

        public bool Active { get; set; }
    }
}
