using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// One entity's value of one setting, at the hierarchy level it is stored for.
    /// </summary>
    public class EntitySetting
    {
        public EntitySetting(bool isNew, object value, int entityId, SettingDefinition definition, EntityHierarchyLevel level)
        {
            IsNew = isNew;
            Value = value;
            EntityId = entityId;
            Definition = definition;
            Level = level;
        }

        public bool IsNew { get; set; }

        public object Value { get; set; }

        public int EntityId { get; set; }

        public SettingDefinition Definition { get; set; }

        public EntityHierarchyLevel Level { get; set; }
    }
}
