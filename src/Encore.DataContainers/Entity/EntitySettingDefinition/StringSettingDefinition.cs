namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// A setting whose values are of type string.
    /// </summary>
    public class StringSettingDefinition : SettingDefinition
    {
    }
}
