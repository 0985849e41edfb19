namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// A setting whose values are of type DateTime.
    /// </summary>
    public class DateTimeSettingDefinition : SettingDefinition
    {
    }
}
