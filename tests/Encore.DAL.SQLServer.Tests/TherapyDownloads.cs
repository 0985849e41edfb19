/*
 * Builds one fixed device download for the therapy data tests and stores it. Download fills the
 * device fields and a single AutoCPAP session, and attaches any channels made by Channel to that
 * session. Save passes the result on with the same session ID and returns the interaction ID
 * written to its out parameter.
 */
using System;
using System.Collections.Generic;
using Encore.DAL.Interface;
using Encore.DAL.SQLServer.PatientTherapyData;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;

namespace Encore.DAL.SQLServer.Tests
{
    /// <summary>
    /// Downloads for the therapy data tests: a device download of Seed.PatientID with two sessions, stored through PTDDataAccess.
    /// </summary>
    public static class TherapyDownloads
    {
        /// <summary>
        /// Every time in this file is an offset from this value. The download range ends 32 hours
        /// later, every channel starts here, and Save stamps the interaction one hour after the
        /// range ends.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2026, 3, 2, 22, 0, 0);

        public static PatientTherapyDeviceData Download(params PeriodicChannel[] channels)
        {
            PatientTherapyDeviceData ptd = new PatientTherapyDeviceData
            {
                SerialNumber = "SN-1001",
                ModelNumber = "DS500",
                DeviceFirmwareVersion = "4.2",
                TransportSource = TransportTypes.Ethernet,
                DataSource = DeviceDataSource.DreamStation,
                StartRange = Start,
                EndRange = Start.AddDays(1).AddHours(8),
                Sessions = new List<TherapySession> { new TherapySession { SessionID = 3000000001, TherapyMode = TherapyModes.AutoCPAP } }
            };
            // With no channels, ChannelSets is not assigned, so Download() yields a session but no
            // channel data.
            if (channels.Length > 0)
            {
                // The key is the session ID, so the channels belong to the one session built
                // above; the list copies the params array.
                ptd.ChannelSets = new Dictionary<uint, List<Channel>> { { 3000000001, new List<Channel>(channels) } };
            }

            return ptd;
        }

        public static PeriodicChannel Channel(PeriodicChannelTypes type, params float[] samples)
        {
            // At five samples per second each sample covers 0.2 s, so ten samples span two seconds
            // from Start.
            return new PeriodicChannel { ChannelInfo = new PeriodicChannelInfo { ChannelType = type, StartTime = Start, SamplesPerSecond = 5 }, Samples = samples };
        }

        /// <summary>
        /// Pass another patient ID to store the same download under a different patient.
        /// </summary>
        public static int Save(PatientTherapyDeviceData ptd, int patientId = Seed.PatientID)
        {
            int interactionId;
            // The session ID and the AutoCPAP mode passed here match the session built by
            // Download.
            new PTDDataAccess().Save(1, Guid.Empty, patientId, Start.AddDays(1).AddHours(9), null, "nurse", null, ptd, 3000000001, (short)UnitModes.AutoCPAP, out interactionId);
            return interactionId;
        }
    }
}
