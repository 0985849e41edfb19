/*
 * A device prescription interaction identified by a DeviceCode string. In place of a unit mode it
 * carries a circuit type and a prescription state, and its settings are PrescriptionSettingsDataDT
 * items. It keeps the prescriber, serial, model, deleted flag, checksum and history.
 */
using System;
using System.Collections.Generic;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class DevicePrescription3DT : InteractionBaseDT
    {
        public string DeviceCode { get; set; }

        public string Comments { get; set; }

        public Guid PrescribedBy { get; set; }

        public int PrescriptionID { get; set; }

        public string SerialNumber_LotNumber { get; set; }

        public string UnitModelNumber { get; set; }

        public bool Deleted { get; set; }

        public int CheckSum { get; set; }

        public string CircuitType { get; set; }

        public Encore.DataContainers.Prescription.PrescriptionState PrescriptionState { get; set; }

        /// <summary>
        /// No constructor creates either list, so both stay null until assigned.
        /// </summary>
        public IList<PrescriptionHistoryDT> PrescriptionHistories { get; set; }

        public IList<PrescriptionSettingsDataDT> Settings { get; set; }
    }
}
