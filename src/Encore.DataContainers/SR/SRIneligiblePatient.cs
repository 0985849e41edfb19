/*
 * A patient listed as ineligible for resupply, with name, setup date, primary insurance and
 * office, each with its own enabled flag, the last interaction or order date and whether the
 * patient is active.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRIneligiblePatient
    {
        public string PatientUUID { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientMiddleName { get; set; }

        public string PatientLastName { get; set; }

        public DateTime SetupDate { get; set; }

        public string PrimaryInsuranceProviderName { get; set; }

        public string PrimaryInsurancePlanName { get; set; }

        public bool InsuranceEnabled { get; set; }

        public string Office { get; set; }

        public bool OfficeEnabled { get; set; }

        public DateTime LastInteractionOrOrderDate { get; set; }

        public bool IsPatientStateActive { get; set; }
    }
}
