using System;

namespace Encore.EDI.DataContainers.Import
{
    /// <summary>
    /// Maps an entity's EDI identifier to its EncoreAnywhere GUID.
    /// </summary>
    public class EntityMapping
    {
        public string EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public Guid EAGuid { get; set; }
    }
}
