/*
 * A list row for a user, identical in fields and order to ClinicalAssistantListItem and
 * ClinicianListItem, keyed by the Guid EAGuid.
 */
using System;

namespace Encore.EDI.DataContainers.Types.People
{
    public class UserListItem
    {
        public Guid EAGuid { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public Guid OfficeGuid { get; set; }

        public string ExternalID { get; set; }

        public bool Deleted { get; set; }

        public EncoreListItemSerializationVersion SerializationVersion { get; set; }
    }
}
