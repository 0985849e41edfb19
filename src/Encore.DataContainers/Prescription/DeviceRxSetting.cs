using System;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// One setting of a device prescription: its code, value and the value's type.
    /// </summary>
    public class DeviceRxSetting
    {
        /// <summary>
        /// The setting code.
        /// </summary>
        public string ID { get; set; }

        public object CurrentValue { get; set; }

        public Type ValueType { get; set; }
    }
}
