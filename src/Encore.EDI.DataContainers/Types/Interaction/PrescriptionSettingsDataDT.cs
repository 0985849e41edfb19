/*
 * Groups DeviceSettingsData3DT items under a unit mode and rank; each item repeats a
 * PrescriptionSettingsID that nothing here ties to this one.
 */
using System.Collections.Generic;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class PrescriptionSettingsDataDT
    {
        public string UnitMode { get; set; }

        public string UnitModeAttribute { get; set; }

        public int Rank { get; set; }

        public int PrescriptionSettingsID { get; set; }

        public IList<DeviceSettingsData3DT> DeviceSettings { get; set; }
    }
}
