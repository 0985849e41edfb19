using System.Collections.Generic;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A device prescription given to a patient.
    /// </summary>
    public class DeviceRxData : PrescriptionData
    {
        public DeviceRxData()
            : base(0)
        {
            InteractionType = InteractionTypes.Prescription;
            DeviceRxSettings = new List<Dictionary<string, DeviceRxSetting>>();
        }

        public PrescriptionTypes PrescriptionType { get; set; }

        public bool IsValid { get; set; }

        public int CheckSum { get; set; }

        public string ModelNumber { get; set; }

        /// <summary>
        /// The device code of the prescribed device.
        /// </summary>
        public string Device { get; set; }

        public string CircuitType { get; set; }

        public PrescriptionState RxState { get; set; }

        /// <summary>
        /// The download interaction the prescription was read from, 0 if none.
        /// </summary>
        public int DownloadInteractionID { get; set; }

        /// <summary>
        /// The settings per rank (index 0 = rank 1), each keyed by setting code; every rank holds Mode and ModeAttribute.
        /// </summary>
        public List<Dictionary<string, DeviceRxSetting>> DeviceRxSettings { get; set; }
    }
}
