/*
 * Per-company resupply settings: enable flags, caller ID, cycle and age limits, order and
 * notification caps, and which questions patients are asked.
 */
namespace Encore.DataContainers.SR
{
    public class SRCompany
    {
        public int CompanyID { get; set; }

        /// <summary>
        /// SystemSREnabled and SREnabled are separate flags, and nothing in this type combines
        /// them.
        /// </summary>
        public bool SystemSREnabled { get; set; }

        public bool SREnabled { get; set; }

        public string CallerID { get; set; }

        /// <summary>
        /// ResupplyCycle, MaxOrderAge and MaxClinicalNotificationAge are plain integers with no
        /// unit fixed here.
        /// </summary>
        public int ResupplyCycle { get; set; }

        public int MaxOrderAge { get; set; }

        public int MaxClinicalNotificationAge { get; set; }

        public bool RemindPatientsWithoutInsurance { get; set; }

        public bool AskPatientForClinicalIssues { get; set; }

        public bool AskPatientForKit { get; set; }

        public bool AskPatientForAppointment { get; set; }

        public bool CampaignsPaused { get; set; }

        public int OrderLimit { get; set; }

        public int NotificationLimit { get; set; }

        public bool OutreachesEnabled { get; set; }

        public bool UseMaskPrescription { get; set; }

        public int CountryID { get; set; }

        public bool AskPhysicianAppointment { get; set; }
    }
}
