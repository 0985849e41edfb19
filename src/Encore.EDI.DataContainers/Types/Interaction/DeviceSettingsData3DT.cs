/*
 * Same setting shape as DeviceSettingsData2DT, but keyed by a string code and typed by a
 * System.Type; PrescriptionSettingsDataDT holds these.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class DeviceSettingsData3DT
    {
        public string SettingCode { get; set; }

        public int PrescriptionSettingsID { get; set; }

        public Type ValueType { get; set; }

        public object SettingValue { get; set; }
    }
}
