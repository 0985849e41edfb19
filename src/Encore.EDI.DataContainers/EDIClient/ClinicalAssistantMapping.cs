/*
 * Links a clinical assistant's name and title to an external id, the assistant's GUID and numeric
 * id, and its office's GUID.
 */
using System;

namespace Encore.EDI.DataContainers.EDIClient
{
    public class ClinicalAssistantMapping
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public Guid ClinicalAssistantGUID { get; set; }

        public Guid OfficeGUID { get; set; }

        public int ClinicalAssistantID { get; set; }

        public string ExternalID { get; set; }
    }
}
