using System.Collections.Generic;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The known setting definitions, one per EntitySettingDefinitionID.
    /// </summary>
    public static class EntitySettingDefinitions
    {
        static readonly Dictionary<int, SettingDefinition> definitions = new Dictionary<int, SettingDefinition>();

        public static SettingDefinition GetDefinitionById(int id)
        {
            lock (definitions)
            {
                SettingDefinition definition;
                if (!definitions.TryGetValue(id, out definition))
                {
                    definition = new SettingDefinition { Id = id };
                    definitions.Add(id, definition);
                }
                return definition;
            }
        }
    }
}
