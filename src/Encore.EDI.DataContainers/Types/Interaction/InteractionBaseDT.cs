/*
 * Shared fields of the interaction classes that derive from it: their type, when they happened and
 * were last updated, the creator's Guid, and a string EntityId.
 */
using System;
using Encore.DataContainers;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class InteractionBaseDT
    {
        public InteractionTypes InteractionType2 { get; set; }

        public DateTime InteractionTime { get; set; }

        public DateTime LastUpdate { get; set; }

        public Guid CreatedBy { get; set; }

        public string EntityId { get; set; }
    }
}
