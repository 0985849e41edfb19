/*
 * Exercises PTDDataAccess, which stores therapy device downloads and their waveform channels.
 * Seed.People supplies the patients, and TherapyDownloads builds and saves a sample download. The
 * tests save downloads and read them back by interaction, by patient, by time span and by day.
 * They also compare the blob stored in the EncoreWarehouse database with the serializer's own
 * output. Raw downloads saved with the Unknown data type come back as bytes without a parsed PTD,
 * and waveforms come back keyed by session ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Compression;
using Encore.DAL.SQLServer.PatientTherapyData;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Zentevik.Obtedex.TherapyDataContainers.Serialization;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class DeviceDownloadTests : DatabaseTest
    {
        public DeviceDownloadTests()
        {
            Seed.People();
        }

        [Fact]
        public void DownloadIsSavedAndReadBackWithItsCompressedSerializedData()
        {
            PatientTherapyDeviceData ptd = TherapyDownloads.Download();

            int id = TherapyDownloads.Save(ptd);
            PatientTherapyDeviceDataRaw read;
            bool loaded = new PTDDataAccess().LoadByInteractionID(id, out read);

            ImEncoreVersioned expected;
            EncoreTypeSerializer.Serialize(ptd, out expected);
            // The blob is read straight from the EncoreWarehouse database; inflating it with
            // Deflate must give exactly the bytes EncoreTypeSerializer produces for the same
            // download.
            byte[] stored = (byte[])StandIn.Sql("EncoreWarehouse", "SELECT TherapyData FROM TherapyDataRepository WHERE InteractionID = @p0", id);
            Assert.True(loaded);
            Assert.Equal(expected.SerializedData, Compression.Compression.Decompress(stored, CompressionTypes.DeflateCompressed));
            Assert.Equal(StoredTherapyDataTypes.PatientTherapyDeviceDataBMV10, read.StoredTherapyDataType);
            Assert.Equal(id, read.PTD.DownloadInteractionID);
            Assert.Equal(new[] { "SN-1001", "DS500", "4.2" }, new[] { read.PTD.SerialNumber, read.PTD.ModelNumber, read.PTD.DeviceFirmwareVersion });
            Assert.Equal(TransportTypes.Ethernet, read.PTD.TransportSource);
            Assert.Equal(DeviceDataSource.DreamStation, read.PTD.DataSource);
            Assert.Equal(ptd.StartRange, read.PTD.StartRange);
            Assert.Equal(ptd.EndRange, read.PTD.EndRange);
            // Session IDs are uint: 3000000001 exceeds int.MaxValue (2147483647), so this checks
            // that the unsigned value survives the round trip.
            Assert.Equal(3000000001u, read.PTD.Sessions.Single().SessionID);
        }

        [Fact]
        public void RawDownloadsAreListedByPatientAndByTimeSpan()
        {
            // 300 bytes cycling through 0 to 6, so the equality checks catch truncation or
            // reordering.
            byte[] raw = Enumerable.Range(0, 300).Select(i => (byte)(i % 7)).ToArray();
            PatientTherapyDeviceData ptd = TherapyDownloads.Download();
            ptd.TransportSource = TransportTypes.SmartCard;
            int first = TherapyDownloads.Save(ptd);
            int second;
            // This overload stores the given raw bytes with type Unknown instead of the serialized
            // PTD.
            new PTDDataAccess().Save(1, Guid.NewGuid(), Seed.PatientID, TherapyDownloads.Start.AddDays(10), null, "nurse", null, TherapyDownloads.Download(), out second,
                raw, StoredTherapyDataTypes.Unknown, 7, (short)UnitModes.CPAP);
            // Both session times move to Start + 10 days, so the span from day 9 to day 11 holds
            // only the second download.
            StandIn.Sql("UPDATE Download SET FirstSessionTime = @p0, LastSessionTime = @p0 WHERE InteractionID = @p1", TherapyDownloads.Start.AddDays(10), second);

            IList<PatientTherapyDeviceDataRaw> byPatient, inSpan;
            IList<DownloadDateRange> ranges;
            PTDDataAccess ptdDal = new PTDDataAccess();
            ptdDal.LoadByPatientID(Seed.PatientID, out byPatient);
            ptdDal.LoadByTimeSpan(Seed.PatientID, TherapyDownloads.Start.AddDays(9), TherapyDownloads.Start.AddDays(11), out inSpan, out ranges);

            // The patient's downloads come back in interaction order, first before second.
            Assert.Equal(new[] { first, second }, byPatient.Select(d => d.InteractionID));
            Assert.Equal(TransportTypes.SmartCard, byPatient[0].PTD.TransportSource);
            // A download stored as Unknown is not parsed: PTD stays null, RawTherapyData returns
            // the exact bytes and SerialNumber is still filled.
            Assert.Null(byPatient[1].PTD);
            Assert.Equal(raw, byPatient[1].RawTherapyData);
            Assert.Equal("SN-1001", byPatient[1].SerialNumber);
            Assert.Equal(second, inSpan.Single().InteractionID);
            Assert.Equal(raw, inSpan.Single().RawTherapyData);
            // The date range reported for the span starts at the moved session time.
            Assert.Equal(TherapyDownloads.Start.AddDays(10), ranges.Single().StartDate);
        }

        [Fact]
        public void WaveformChannelsAreStoredPerSessionAndReadByInteractionPatientDayAndChannel()
        {
            // Two channels for session 3000000001: Flow with three samples and Pressure with two.
            PatientTherapyDeviceData ptd = TherapyDownloads.Download(TherapyDownloads.Channel(PeriodicChannelTypes.Flow, 1.5f, -2f, 3.25f),
                TherapyDownloads.Channel(PeriodicChannelTypes.Pressure, 8f, 9f));
            int id = TherapyDownloads.Save(ptd);
            List<uint> sessions = new List<uint> { 3000000001 };
            PTDDataAccess ptdDal = new PTDDataAccess();

            IDictionary<uint, List<Channel>> byInteraction, byDay, pressure;
            DateTime lastFlow;
            Assert.True(ptdDal.GetAllWaveformChannels(id, sessions, out byInteraction));
            // Looks the channels up by patient and the calendar day of Start instead of by
            // interaction.
            Assert.True(ptdDal.GetAllWaveFormChannels(Seed.PatientID, TherapyDownloads.Start.Date, sessions, out byDay));
            Assert.True(ptdDal.GetIndividualWaveformChannels(id, sessions, PeriodicChannelTypes.Pressure, out pressure));
            Assert.True(ptdDal.GetLastFlowWaveFormDateByPatient(Seed.PatientID, out lastFlow));

            // After Save the download's ChannelSets is null, so the waveforms can only be reached
            // through the channel queries.
            Assert.Null(ptd.ChannelSets);
            PeriodicChannel flow = (PeriodicChannel)byInteraction[3000000001][0];
            Assert.Equal(PeriodicChannelTypes.Flow, flow.ChannelInfo.ChannelType);
            Assert.Equal(new[] { 1.5f, -2f, 3.25f }, flow.Samples);
            // Both Flow and Pressure are found for that day.
            Assert.Equal(2, byDay[3000000001].Count);
            Assert.Equal(new[] { 8f, 9f }, ((PeriodicChannel)pressure[3000000001].Single()).Samples);
            Assert.Equal(TherapyDownloads.Start.AddDays(1).AddHours(8), lastFlow);
        }

        [Fact]
        public void WaveformsSavedUnderAnExistingInteractionAreReadFromIt()
        {
            int id = TherapyDownloads.Save(TherapyDownloads.Download());
            IDictionary<uint, List<Channel>> waveforms;

            // This Save overload attaches waveforms to an interaction that already exists and
            // reports success as a bool.
            Assert.True(new PTDDataAccess().Save(id, TherapyDownloads.Download(TherapyDownloads.Channel(PeriodicChannelTypes.Flow, 2f))));
            Assert.True(new PTDDataAccess().GetAllWaveformChannels(id, new List<uint> { 3000000001 }, out waveforms));

            Assert.Equal(new[] { 2f }, ((PeriodicChannel)waveforms[3000000001].Single()).Samples);
        }

        [Fact]
        public void InteractionIsLookedUpByIdAsItsGuidAndPatient()
        {
            Guid guid = Guid.NewGuid();
            int id;
            // The caller supplies the interaction GUID; only the generated interaction ID comes
            // back through out.
            new PTDDataAccess().Save(1, guid, Seed.PatientID, TherapyDownloads.Start, null, "nurse", null, TherapyDownloads.Download(), 1, 0, out id);

            KeyValuePair<Guid, int> interaction = new PTDDataAccess().GetInteractionById(id);

            Assert.Equal(guid, interaction.Key);
            Assert.Equal(Seed.PatientID, interaction.Value);
            // An ID with no interaction gives the default pair, Guid.Empty and 0, rather than an
            // exception.
            Assert.Equal(default(KeyValuePair<Guid, int>), new PTDDataAccess().GetInteractionById(id + 100));
        }
    }
}
