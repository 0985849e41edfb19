/*
 * One device file imported for a company, with the device's id and code alongside the file's raw
 * bytes.
 */
namespace Encore.DataContainers.Prescription
{
    public class ImportedDevice
    {
        public int ImportedDeviceID { get; set; }

        public int CompanyID { get; set; }

        public int DeviceID { get; set; }

        public string DeviceCode { get; set; }

        public byte[] DeviceFile { get; set; }
    }
}
