using System;

namespace Encore.EDI.DataContainers.Types.Insurance
{
    /// <summary>
    /// Short insurance-provider list entry: GUID, name and deleted flag only.
    /// </summary>
    public class InsuranceProviderListItem
    {
        public Guid EAGuid { get; set; }

        public string Name { get; set; }

        public bool Deleted { get; set; }
    }
}
