namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// A setting whose values are of type short.
    /// </summary>
    public class ShortSettingDefinition : SettingDefinition
    {
    }
}
