using Compression;

namespace Encore.DataContainers.BulkImport
{
    /// <summary>
    /// A queued patient creation: the compressed demographic data of a job set.
    /// </summary>
    public class EDIPatientCreationJob
    {
        public int EDIPatientCreationJobID { get; set; }

        public int EDIJobSetID { get; set; }

        public int CompanyID { get; set; }

        public byte[] PatientData { get; set; }

        public string UserName { get; set; }

        public CompressionTypes Compression { get; set; }
    }
}
