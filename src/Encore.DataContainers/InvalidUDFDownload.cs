/*
 * Holds one device download that could not be parsed, together with the interaction and patient it
 * came with, the device's model, serial and firmware, and why it failed.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A UDF download that could not be parsed.
    /// </summary>
    public class InvalidUDFDownload
    {
        public int InvalidUDFDownloadID { get; set; }

        public int InteractionID { get; set; }

        public int PatientID { get; set; }

        public string DeviceModelNumber { get; set; }

        public string DeviceSerialNumber { get; set; }

        public string DeviceFirmwareVersion { get; set; }

        /// <summary>
        /// Keeps the downloaded bytes as received, so the failed download can be looked at again
        /// later.
        /// </summary>
        public byte[] UDFDownloadImage { get; set; }

        public int UDFSessionCount { get; set; }

        /// <summary>
        /// Records which failure stopped parsing, as a UDFDownloadFailureReasons value.
        /// </summary>
        public UDFDownloadFailureReasons FailureReason { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
