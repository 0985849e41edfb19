/*
 * Links a clinician's name and title to an external id, the clinician's GUID and numeric id, and
 * its office's GUID.
 */
using System;

namespace Encore.EDI.DataContainers.EDIClient
{
    public class ClinicianMapping
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public Guid ClinicianGUID { get; set; }

        public Guid OfficeGUID { get; set; }

        public int ClinicianID { get; set; }

        public string ExternalID { get; set; }
    }
}
