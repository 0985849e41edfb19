using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The setting values of one or more entities.
    /// </summary>
    public class EntitySettings : List<EntitySetting>
    {
        /// <summary>
        /// The settings whose definition is one of the given ones.
        /// </summary>
        public IEnumerable<EntitySetting> GetSettingsByDefinitions(IEnumerable<SettingDefinition> definitions)
        {
            var wanted = new HashSet<SettingDefinition>(definitions);
            return this.Where(setting => wanted.Contains(setting.Definition)).ToList();
        }
    }
}
