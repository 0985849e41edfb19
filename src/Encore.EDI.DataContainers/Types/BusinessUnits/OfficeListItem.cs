using System;

namespace Encore.EDI.DataContainers.Types.BusinessUnits
{
    /// <summary>
    /// Light office entry keyed by EAGuid. TypeId is a plain int here, not the OfficeType enum.
    /// </summary>
    public class OfficeListItem
    {
        public Guid EAGuid { get; set; }

        public string Name { get; set; }

        public int TypeId { get; set; }

        public string ExternalID { get; set; }

        public bool Deleted { get; set; }

        public EncoreListItemSerializationVersion SerializationVersion { get; set; }
    }
}
