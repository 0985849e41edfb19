/*
 * Carries one setting as an untyped object, tagged by a DeviceSettingType key and a
 * ValueFormatTypes format, for one prescription id.
 */
namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class DeviceSettingsData2DT
    {
        public DeviceSettingType PrescriptionSettingsDefinitionId { get; set; }

        public int PrescriptionId { get; set; }

        public ValueFormatTypes SettingType { get; set; }

        public object SettingValue { get; set; }
    }
}
