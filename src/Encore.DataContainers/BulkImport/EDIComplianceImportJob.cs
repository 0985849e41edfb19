using Compression;

namespace Encore.DataContainers.BulkImport
{
    /// <summary>
    /// A queued compliance import: the compressed compliance data of one EDI entity job.
    /// </summary>
    public class EDIComplianceImportJob
    {
        public int EDIEntityJobID { get; set; }

        public int EDIJobSetID { get; set; }

        public int CompanyID { get; set; }

        public string EntityIdentifier { get; set; }

        public byte[] ComplianceData { get; set; }

        public string UserName { get; set; }

        public bool AllInteractionDataSuccessful { get; set; }

        public EDIComplianceImportJobType ImportJobType { get; set; }

        public CompressionTypes Compression { get; set; }
    }
}
