/*
 * An interaction carrying one device download: the raw TherapyData bytes with their Version and
 * stored data type, the device's model, serial and firmware strings, the transport, and the
 * patient's Guid. The byte array and strings stay null until set.
 */
using System;
using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class DownloadDT : InteractionBaseDT
    {
        public int Version { get; set; }

        public StoredTherapyDataTypes SerialzedType { get; set; }

        public string DeviceModel { get; set; }

        public string DeviceSerial { get; set; }

        public string DeviceFirmwareVersion { get; set; }

        public TransportTypes TransportSource { get; set; }

        public Guid PatientGuid { get; set; }

        public int DownloadInteractionID { get; set; }

        public byte[] TherapyData { get; set; }
    }
}
