/*
 * Carries one patient's dispensing row for a report: identity, status, setup date, primary
 * insurance, office and clinicians, prescription, device and its mode, Encore id, and the mask,
 * humidifier and accessory given. Every member is a plain settable property with no logic.
 */
using System;

namespace Encore.DataContainers
{
    public class FullDispensingDetails
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string PatientID { get; set; }

        /// <summary>
        /// Status is a bool rather than text, and false is also the unset default.
        /// </summary>
        public bool PatientStatus { get; set; }

        public DateTime SetupDate { get; set; }

        public string PatientReference { get; set; }

        public string PrimaryInsuranceProvider { get; set; }

        public string DMEOffice { get; set; }

        public string DMEClinicianFirstName { get; set; }

        public string DMEClinicianLastName { get; set; }

        public string DMEClinicianTitle { get; set; }

        public string PCPFirstName { get; set; }

        public string PCPLastName { get; set; }

        public string PCPTitle { get; set; }

        public string SleepLab { get; set; }

        public string RxType { get; set; }

        public DateTime RxDate { get; set; }

        public string SerialNumber { get; set; }

        public string TherapyMode { get; set; }

        /// <summary>
        /// TherapyDeviceType holds the DeviceType enum while TherapyDevice holds text; the two are
        /// set separately and nothing keeps them in step.
        /// </summary>
        public DeviceType TherapyDeviceType { get; set; }

        public string TherapyDevice { get; set; }

        public string EncoreID { get; set; }

        public string MastComment { get; set; }

        public string Mask { get; set; }

        public string Humidifier { get; set; }

        public string Accessory { get; set; }

        public bool PatientonModem { get; set; }
    }
}
