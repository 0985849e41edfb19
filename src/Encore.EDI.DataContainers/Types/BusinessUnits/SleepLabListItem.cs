using System;

namespace Encore.EDI.DataContainers.Types.BusinessUnits
{
    /// <summary>
    /// Short sleep-lab list entry: GUID, name and deleted flag only.
    /// </summary>
    public class SleepLabListItem
    {
        public Guid EAGuid { get; set; }

        public string Name { get; set; }

        public bool Deleted { get; set; }
    }
}
