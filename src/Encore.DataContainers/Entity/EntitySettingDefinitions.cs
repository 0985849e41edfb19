/*
 * Builds a static dictionary from id to definition while the static fields initialise, with each
 * field registering its own definition, and looks definitions up by id.
 */
using System.Collections.Generic;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The known setting definitions, one per EntitySettingDefinitionID.
    /// </summary>
    public static class EntitySettingDefinitions
    {
        /// <summary>
        /// Must stay above the fields that call Register: static fields initialise in textual
        /// order, so below them it would still be null when Register runs.
        /// </summary>
        static readonly Dictionary<int, SettingDefinition> definitions = new Dictionary<int, SettingDefinition>();

        /// <summary>
        /// The name the home-care provider shows on PCM reports.
        /// </summary>
        public static readonly StringSettingDefinition PCMDisplayName = Register(new StringSettingDefinition { Id = 1 });

        public static readonly StringSettingDefinition PCMMessage = Register(new StringSettingDefinition { Id = 2 });

        public static readonly BoolSettingDefinition PCMAllowPhoneHelp = Register(new BoolSettingDefinition { Id = 3 });

        public static readonly StringSettingDefinition PCMHelpPhone = Register(new StringSettingDefinition { Id = 4 });

        public static readonly BoolSettingDefinition PCMAllowEmailHelp = Register(new BoolSettingDefinition { Id = 5 });

        public static readonly StringSettingDefinition PCMHelpEmail = Register(new StringSettingDefinition { Id = 6 });

        /// <summary>
        /// Throws KeyNotFoundException for an id that was never registered.
        /// </summary>
        public static SettingDefinition GetDefinitionById(int id)
        {
            return definitions[id];
        }

        /// <summary>
        /// Adds the definition under its Id and returns it typed, so a field registers and keeps it
        /// in one expression; a repeated Id throws.
        /// </summary>
        static T Register<T>(T definition) where T : SettingDefinition
        {
            definitions.Add(definition.Id, definition);
            return definition;
        }
    }
}
