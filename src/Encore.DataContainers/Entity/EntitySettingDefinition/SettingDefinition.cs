namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// A setting that entities can hold a value for (EntitySettingDefinitionID).
    /// </summary>
    public class SettingDefinition
    {
        public int Id { get; set; }
    }
}
