namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// A setting whose values are of type int.
    /// </summary>
    public class IntSettingDefinition : SettingDefinition
    {
    }
}
