/*
 * One patient setting: an int definition id and an untyped value.
 */
namespace Encore.EDI.DataContainers.Types.People
{
    public class PatientDTSetting
    {
        public int SettingDefinitionId { get; set; }

        public object SettingValue { get; set; }
    }
}
