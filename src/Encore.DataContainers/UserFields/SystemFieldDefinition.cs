/*
 * A system field's label and required flag, keyed by its id.
 */
namespace Encore.DataContainers.UserFields
{
    public class SystemFieldDefinition
    {
        public SystemFieldDefinitionID DefinitionID { get; set; }

        public string Label { get; set; }

        public bool IsRequired { get; set; }
    }
}
