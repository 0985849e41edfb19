/*
 * One contact reason as a list entry, with an external id, a Guid and a sort position.
 */
using System;

namespace Encore.DataContainers
{
    public class ContactReasonData
    {
        public int ID { get; set; }

        public string Description { get; set; }

        public string ExternalId { get; set; }

        public Guid ContactReasonGuid { get; set; }

        public int SortOrder { get; set; }
    }
}
