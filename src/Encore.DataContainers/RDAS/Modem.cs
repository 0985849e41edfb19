/*
 * A modem record linking its serial number and ICCID to a company, a patient and an associated
 * device.
 */
namespace Encore.DataContainers.RDAS
{
    public class Modem
    {
        public string SerialNumber { get; set; }

        public string AssignedAssociatedDevice { get; set; }

        public int CompanyID { get; set; }

        public string EncoreId { get; set; }

        public int PatientID { get; set; }

        public string ICCID { get; set; }

        public string CompanyName { get; set; }
    }
}
