/*
 * Records a smart card that could not be read. It keeps the raw card image, the patient,
 * interaction and device it came from, and counts of raw records and sessions found or discarded.
 * It also holds the failure reason.
 */
using System;
using Zentevik.Obtedex.TherapyDataContainers.Exception;

namespace Encore.DataContainers
{
    /// <summary>
    /// A smart card that could not be read, with what was found on it.
    /// </summary>
    public class SmartCardDownloadStatistics
    {
        public int InvalidSmartCardID { get; set; }

        public int InteractionID { get; set; }

        public int PatientID { get; set; }

        public string DeviceModelNumber { get; set; }

        public string DeviceSerialNumber { get; set; }

        public byte[] SmartCardImage { get; set; }

        /// <summary>
        /// Raw records dropped for a bad checksum, counted apart from those dropped for a repeated
        /// timestamp.
        /// </summary>
        public int DiscardedRawBadChecksumCount { get; set; }

        public int DiscardedRawDuplicateTimeStampCount { get; set; }

        public int ProfileSessionsCount { get; set; }

        public int TrendSessionsCount { get; set; }

        public int GoodTherapySessionsCount { get; set; }

        public int DiscardedTherapySessionsCount { get; set; }

        /// <summary>
        /// The reason uses the enum nested inside InvalidSmartcardFormatException, so this class
        /// depends on that exception type.
        /// </summary>
        public InvalidSmartcardFormatException.SmartCardDownloadFailureReasons FailureReason { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
