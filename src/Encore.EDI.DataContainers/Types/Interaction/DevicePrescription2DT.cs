/*
 * A device prescription interaction keyed by a numeric DeviceID. It carries the prescriber, serial
 * or lot number, model, deleted flag, checksum, unit mode, settings list and prescription history.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class DevicePrescription2DT : InteractionBaseDT
    {
        public int DeviceID { get; set; }

        public string Comments { get; set; }

        public Guid PrescribedBy { get; set; }

        public int PrescriptionID { get; set; }

        public string SerialNumber_LotNumber { get; set; }

        public string UnitModelNumber { get; set; }

        public bool Deleted { get; set; }

        public int CheckSum { get; set; }

        public UnitModes UnitMode { get; set; }

        /// <summary>
        /// No constructor creates these lists, so they stay null until assigned.
        /// </summary>
        public IList<DeviceSettingsData2DT> Settings { get; set; }

        public IList<PrescriptionHistoryDT> PrescriptionHistories { get; set; }
    }
}
