using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// One entity's value of one setting, at the hierarchy level it is stored for.
    /// </summary>
    public class EntitySetting
    {
        object value;

        public EntitySetting(bool isNew, object value, int entityId, SettingDefinition definition, EntityHierarchyLevel level)
        {
            IsNew = isNew;
            this.value = value;
            EntityId = entityId;
            Definition = definition;
            Level = level;
        }

        public bool IsNew { get; set; }

        /// <summary>
        /// Setting a value other than the one held marks the setting as modified.
        /// </summary>
        public object Value
        {
            get { return value; }
            set
            {
                if (!Equals(this.value, value))
                {
                    this.value = value;
                    WasModified = true;
                }
            }
        }

        public bool WasModified { get; set; }

        public int EntityId { get; set; }

        public SettingDefinition Definition { get; set; }

        public EntityHierarchyLevel Level { get; set; }
    }
}
