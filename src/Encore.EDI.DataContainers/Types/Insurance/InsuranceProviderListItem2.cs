using System;

namespace Encore.EDI.DataContainers.Types.Insurance
{
    /// <summary>
    /// Insurance-provider list entry that adds an external id and serialization layout to GUID,
    /// name and deleted flag.
    /// </summary>
    public class InsuranceProviderListItem2
    {
        public Guid EAGuid { get; set; }

        public string Name { get; set; }

        public string ExternalID { get; set; }

        public bool Deleted { get; set; }

        public EncoreListItemSerializationVersion SerializationVersion { get; set; }
    }
}
