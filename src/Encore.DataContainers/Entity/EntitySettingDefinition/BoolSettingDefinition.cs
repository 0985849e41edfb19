namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// A setting whose values are of type bool.
    /// </summary>
    public class BoolSettingDefinition : SettingDefinition
    {
    }
}
