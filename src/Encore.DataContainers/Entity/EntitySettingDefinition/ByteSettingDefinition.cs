namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// A setting whose values are of type byte.
    /// </summary>
    public class ByteSettingDefinition : SettingDefinition
    {
    }
}
