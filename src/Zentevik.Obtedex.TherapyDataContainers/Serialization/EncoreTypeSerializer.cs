/*
 * Stores a device download, or one waveform channel, as an ImEncoreVersioned holding a
 * StoredTherapyDataTypes tag, a version number and BinaryWriter bytes, and reads downloads,
 * channel lists, single channels and health stats back. Writers pass a lambda to the private
 * Write, which returns the stream's bytes. Readers first check the tag, and for downloads the
 * version, answering NotSupported on a mismatch, then pass a lambda to Read, which turns null data
 * or a short stream into ConversionFailure. Both channel kinds share one layout through
 * WriteChannel and ReadChannel, and strings go through WriteString and ReadString so that null
 * survives the round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Encore.DAL.Serialization;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;

namespace Zentevik.Obtedex.TherapyDataContainers.Serialization
{
    /// <summary>
    /// Serializes device downloads (format BMV10) and their waveform channels to versioned bytes and back,
    /// and reads the health stats EncoreBinarySerializer writes.
    /// </summary>
    public static class EncoreTypeSerializer
    {
        /// <summary>
        /// Written into Version; DeSerializePTD accepts only blobs carrying exactly 10, while the
        /// channel readers do not look at the version.
        /// </summary>
        private const int PtdVersion = 10;
        private const int ChannelVersion = 1;

        /// <summary>
        /// Serializes the download without its channel sets, which are stored per session and channel.
        /// </summary>
        public static EncoreSerializationStatus Serialize(PatientTherapyDeviceData ptd, out ImEncoreVersioned serialized)
        {
            // The out parameter must be assigned on every path, so a null download returns
            // ConversionFailure with serialized null.
            serialized = null;
            if (ptd == null)
            {
                return EncoreSerializationStatus.ConversionFailure;
            }

            serialized = new ImEncoreVersioned
            {
                Version = PtdVersion,
                VersionedType = StoredTherapyDataTypes.PatientTherapyDeviceDataBMV10,
                SerializedData = Write(writer =>
                {
                    // Field order here must match DeSerializePTD field for field: the id and two
                    // enums as ints, four flagged strings, two ToBinary dates, then the sessions.
                    writer.Write(ptd.DownloadInteractionID);
                    writer.Write((int)ptd.DataSource);
                    writer.Write((int)ptd.TransportSource);
                    WriteString(writer, ptd.SerialNumber);
                    WriteString(writer, ptd.ModelNumber);
                    WriteString(writer, ptd.DeviceFirmwareVersion);
                    WriteString(writer, ptd.ModemEncoreID);
                    writer.Write(ptd.StartRange.ToBinary());
                    writer.Write(ptd.EndRange.ToBinary());
                    // A null Sessions list is written as count 0 and comes back as an empty list,
                    // not null.
                    IList<TherapySession> sessions = ptd.Sessions ?? new List<TherapySession>();
                    writer.Write(sessions.Count);
                    foreach (TherapySession session in sessions)
                    {
                        // Each session takes 8 bytes, a uint id then the mode as an int, read back
                        // in this order by the object initializer in DeSerializePTD.
                        writer.Write(session.SessionID);
                        writer.Write((int)session.TherapyMode);
                    }
                })
            };
            return EncoreSerializationStatus.ConversionSuccess;
        }

        /// <summary>
        /// Serializes one channel of the session appSession.
        /// </summary>
        public static EncoreSerializationStatus Serialize(uint appSession, Channel channel, ref ImEncoreVersioned serialized)
        {
            // The tag comes from the runtime class; null or any other Channel subclass gives
            // NotSupported and leaves serialized unchanged.
            StoredTherapyDataTypes type;
            if (channel is PeriodicChannel)
            {
                type = StoredTherapyDataTypes.PeriodicChannel;
            }
            else if (channel is CompressedChannel)
            {
                type = StoredTherapyDataTypes.CompressedChannel;
            }
            else
            {
                return EncoreSerializationStatus.NotSupported;
            }

            if (serialized == null)
            {
                serialized = new ImEncoreVersioned();
            }

            serialized.Version = ChannelVersion;
            serialized.VersionedType = type;
            serialized.SerializedData = Write(writer =>
            {
                // The session id precedes the channel; both channel readers read it and discard
                // it, so it is not returned on read.
                writer.Write(appSession);
                WriteChannel(writer, channel);
            });
            return EncoreSerializationStatus.ConversionSuccess;
        }

        public static EncoreSerializationStatus DeSerializePTD(ImEncoreVersioned serialized, ref PatientTherapyDeviceData ptd)
        {
            // A blob with any version other than 10 is refused with NotSupported.
            if (serialized == null || serialized.VersionedType != StoredTherapyDataTypes.PatientTherapyDeviceDataBMV10 || serialized.Version != PtdVersion)
            {
                return EncoreSerializationStatus.NotSupported;
            }

            // Filled inside the lambda; ptd is replaced only on success, so a truncated blob
            // leaves the caller's download as it was.
            PatientTherapyDeviceData read = new PatientTherapyDeviceData();
            EncoreSerializationStatus status = Read(serialized.SerializedData, reader =>
            {
                read.DownloadInteractionID = reader.ReadInt32();
                read.DataSource = (DeviceDataSource)reader.ReadInt32();
                read.TransportSource = (TransportTypes)reader.ReadInt32();
                read.SerialNumber = ReadString(reader);
                read.ModelNumber = ReadString(reader);
                read.DeviceFirmwareVersion = ReadString(reader);
                read.ModemEncoreID = ReadString(reader);
                read.StartRange = DateTime.FromBinary(reader.ReadInt64());
                read.EndRange = DateTime.FromBinary(reader.ReadInt64());
                // A zero or negative count leaves an empty Sessions list.
                int count = reader.ReadInt32();
                read.Sessions = new List<TherapySession>();
                for (int i = 0; i < count; i++)
                {
                    read.Sessions.Add(new TherapySession { SessionID = reader.ReadUInt32(), TherapyMode = (TherapyModes)reader.ReadInt32() });
                }
            });
            if (status == EncoreSerializationStatus.ConversionSuccess)
            {
                ptd = read;
            }

            return status;
        }

        /// <summary>
        /// Reads a blob holding all of a session's channels, PatientTherapyDeviceDataPeriod or ChannelSetList (one list row
        /// a session): the session id, a count and that many channels.
        /// </summary>
        public static EncoreSerializationStatus DeSerializeChannels(ImEncoreVersioned serialized, ref List<Channel> channels)
        {
            if (serialized == null || (serialized.VersionedType != StoredTherapyDataTypes.PatientTherapyDeviceDataPeriod
                && serialized.VersionedType != StoredTherapyDataTypes.ChannelSetList))
            {
                return EncoreSerializationStatus.NotSupported;
            }

            List<Channel> read = new List<Channel>();
            EncoreSerializationStatus status = Read(serialized.SerializedData, reader =>
            {
                reader.ReadUInt32();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    // A channel cut short throws EndOfStreamException, so the whole list fails and
                    // channels keeps its old value; channels read before it are not returned
                    // either.
                    read.Add(ReadChannel(reader));
                }
            });
            if (status == EncoreSerializationStatus.ConversionSuccess)
            {
                channels = read;
            }

            return status;
        }

        public static EncoreSerializationStatus DeSerializeChannel(ImEncoreVersioned serialized, out Channel channel)
        {
            channel = null;
            // Either tag is accepted for either kind: the flag byte inside the data, not the tag,
            // decides which class ReadChannel builds.
            if (serialized == null || (serialized.VersionedType != StoredTherapyDataTypes.PeriodicChannel && serialized.VersionedType != StoredTherapyDataTypes.CompressedChannel))
            {
                return EncoreSerializationStatus.NotSupported;
            }

            Channel read = null;
            EncoreSerializationStatus status = Read(serialized.SerializedData, reader =>
            {
                reader.ReadUInt32();
                read = ReadChannel(reader);
            });
            // On failure read is still null, because ReadChannel throws before returning, so
            // channel is null rather than half built.
            channel = read;
            return status;
        }

        public static EncoreSerializationStatus DeSerializeHealthStats(ImEncoreVersioned serialized, ref HealthStats healthStats)
        {
            if (serialized == null || serialized.VersionedType != StoredTherapyDataTypes.HealthStatsV3)
            {
                return EncoreSerializationStatus.NotSupported;
            }

            HealthStats read = null;
            // The reader that Read opens goes unused; ReadHealthStats parses SerializedData again
            // in EncoreBinarySerializer's layout. Read still supplies the null check and maps
            // EndOfStreamException to ConversionFailure. The version is not checked.
            EncoreSerializationStatus status = Read(serialized.SerializedData, reader => read = EncoreBinarySerializer.ReadHealthStats(serialized.SerializedData));
            if (status == EncoreSerializationStatus.ConversionSuccess)
            {
                healthStats = read;
            }

            return status;
        }

        private static void WriteChannel(BinaryWriter writer, Channel channel)
        {
            // Serialize has already limited the channel to these two classes, so exactly one of
            // periodic and compressed is non-null; a null ChannelInfo throws
            // NullReferenceException out of Serialize, as Write catches nothing.
            PeriodicChannel periodic = channel as PeriodicChannel;
            CompressedChannel compressed = channel as CompressedChannel;
            PeriodicChannelInfo info = periodic != null ? periodic.ChannelInfo : compressed.ChannelInfo;
            // Layout: the kind flag (true for periodic), the channel type int, the start time as
            // ToBinary, the rate double, then a length and the payload.
            writer.Write(periodic != null);
            writer.Write((int)info.ChannelType);
            writer.Write(info.StartTime.ToBinary());
            writer.Write(info.SamplesPerSecond);
            if (periodic != null)
            {
                // Null samples are stored as length 0 and read back as an empty array; three
                // samples take a 4-byte count and 12 bytes.
                float[] samples = periodic.Samples ?? new float[0];
                writer.Write(samples.Length);
                foreach (float sample in samples)
                {
                    writer.Write(sample);
                }
            }
            else
            {
                byte[] data = compressed.Data ?? new byte[0];
                writer.Write(data.Length);
                // Write(byte[]) adds no length of its own, so the count written just before is
                // what lets ReadChannel find the end.
                writer.Write(data);
            }
        }

        private static Channel ReadChannel(BinaryReader reader)
        {
            bool isPeriodic = reader.ReadBoolean();
            PeriodicChannelInfo info = new PeriodicChannelInfo
            {
                ChannelType = (PeriodicChannelTypes)reader.ReadInt32(),
                StartTime = DateTime.FromBinary(reader.ReadInt64()),
                SamplesPerSecond = reader.ReadDouble()
            };
            // The same int counts floats for a periodic channel and bytes for a compressed one.
            int length = reader.ReadInt32();
            if (!isPeriodic)
            {
                // ReadBytes returns a shorter array, not an exception, when the data ends early,
                // so compressed data cut short still reads as a success.
                return new CompressedChannel { ChannelInfo = info, Data = reader.ReadBytes(length) };
            }

            float[] samples = new float[length];
            for (int i = 0; i < length; i++)
            {
                samples[i] = reader.ReadSingle();
            }

            return new PeriodicChannel { ChannelInfo = info, Samples = samples };
        }

        /// <summary>
        /// A presence flag, then BinaryWriter's length-prefixed UTF-8 string: null takes 1 byte,
        /// and AB takes 4 (the flag, the length 2 and two bytes).
        /// </summary>
        private static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write(value != null);
            if (value != null)
            {
                writer.Write(value);
            }
        }

        private static string ReadString(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        private static byte[] Write(Action<BinaryWriter> write)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    write(writer);
                }

                // The writer has been disposed and flushed; ToArray still works on the closed
                // MemoryStream.
                return stream.ToArray();
            }
        }

        private static EncoreSerializationStatus Read(byte[] data, Action<BinaryReader> read)
        {
            // Only EndOfStreamException is caught, so other exceptions, such as an out-of-range
            // DateTime.FromBinary value, reach the caller.
            if (data == null)
            {
                return EncoreSerializationStatus.ConversionFailure;
            }

            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                {
                    read(reader);
                }

                return EncoreSerializationStatus.ConversionSuccess;
            }
            catch (EndOfStreamException)
            {
                return EncoreSerializationStatus.ConversionFailure;
            }
        }
    }
}
