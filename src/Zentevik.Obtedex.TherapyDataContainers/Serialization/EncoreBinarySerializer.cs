/*
 * Converts summarized sessions, summarized days and HealthStatsV3 to compact BinaryWriter bytes
 * tagged with an EncoreBinarySerializedTypes value, and converts them back. Each Serialize
 * overload hands a field-writing lambda to Write, which fills a MemoryStream and stores the type
 * and bytes in the ImEncoreBinarySerialized, creating it when the caller passed null. Each
 * DeSerialize method hands a field-reading lambda to Read, which checks the tag first, and copies
 * the result into the ref argument only on Success, so a failed read leaves the caller's object
 * untouched. Fields carry no names or lengths, so each reader must consume exactly the order and
 * widths its writer produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V4;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V6;

namespace Zentevik.Obtedex.TherapyDataContainers.Serialization
{
    /// <summary>
    /// Serializes summarized sessions (format V5), days (V8) and health stats (V3) to bytes and back.
    /// </summary>
    public static class EncoreBinarySerializer
    {
        public static EncoreBinarySerializationStatus Serialize(SummarizedSession session, ref ImEncoreBinarySerialized serialized)
        {
            // Session layout, 25 bytes: uint id (4), start and end as DateTime.ToBinary longs (8
            // each), the suspect bool (1) and the therapy mode int (4). A null session or
            // Information throws NullReferenceException here, which Write reports as Failure.
            return Write(EncoreBinarySerializedTypes.SerializedSessionSummarizationV5, ref serialized, writer =>
            {
                writer.Write(session.Information.SessionID);
                writer.Write(session.Information.StartTime.ToBinary());
                writer.Write(session.Information.EndTime.ToBinary());
                writer.Write(session.Suspect);
                // Information of any other class still writes TherapyModes.Unknown, so the record
                // keeps its fixed length and the reader always finds the int.
                SessionInfoV6 information = session.Information as SessionInfoV6;
                writer.Write((int)(information != null ? information.TherapyMode : TherapyModes.Unknown));
            });
        }

        public static EncoreBinarySerializationStatus Serialize(SummarizedDay day, ref ImEncoreBinarySerialized serialized)
        {
            return Write(EncoreBinarySerializedTypes.SerializedDaySummarizationV8, ref serialized, writer =>
            {
                // Day layout as the reader consumes it, 85 bytes: Day (ToBinary), the StartOfDay
                // tick count and TimeZoneOffset as three 8-byte values, two duration ints, the
                // suspect bool, three count ints and ten floats.
                writer.Write(day.Day.ToBinary());
                writer.Write(day.StartOfDay.Ticks);
                // The reader takes this value with ReadDouble, so the two sides stay aligned only
                // while it is written as an 8-byte double.
                writer.Write(day.TimeZoneOffset);
                writer.Write(day.BlowerTimeDuration);
                writer.Write(day.ConnectTimeDuration);
                writer.Write(day.Suspect);
                writer.Write(day.ObstructiveApneaCount);
                writer.Write(day.HypopneaCount);
                writer.Write(day.ClearAirwayApneaCount);
                // The ten floats go out in this array order, which must match the ReadSingle
                // sequence in DeSerializeDaySummarization; swapping two entries would load values
                // into the wrong properties without any error.
                foreach (float value in new[] { day.LargeLeakSeconds, day.PeriodicBreathingSeconds, day.AverageLeak, day.AverageCPAP, day.AverageEPAP,
                    day.AverageIPAP, day.NinetyPctCPAP, day.NinetyPctEPAP, day.NinetyPctIPAP, day.AutoCPAPPeakAverage })
                {
                    writer.Write(value);
                }
            });
        }

        public static EncoreBinarySerializationStatus Serialize(HealthStats healthStats, ref ImEncoreBinarySerialized serialized)
        {
            // as gives null for a null argument or for any other HealthStats class, and both cases
            // return UnsupportedType without touching serialized.
            HealthStatsV3 stats = healthStats as HealthStatsV3;
            if (stats == null)
            {
                return EncoreBinarySerializationStatus.UnsupportedType;
            }

            return Write(EncoreBinarySerializedTypes.HealthStatsV3, ref serialized, writer =>
            {
                // Layout: the date as a ToBinary long, an entry count, then a 12-byte pair of int
                // key and double value per entry; three entries make 8 + 4 + 36 = 48 bytes.
                writer.Write(stats.Date.ToBinary());
                writer.Write(stats.Stats.Count);
                foreach (KeyValuePair<HealthNotificationStatistics, double> stat in stats.Stats)
                {
                    writer.Write((int)stat.Key);
                    writer.Write(stat.Value);
                }
            });
        }

        public static EncoreBinarySerializationStatus DeSerializeSessionSummarization(ImEncoreBinarySerialized serialized, ref SummarizedSession session)
        {
            SummarizedSession read = null;
            EncoreBinarySerializationStatus status = Read(serialized, EncoreBinarySerializedTypes.SerializedSessionSummarizationV5, reader =>
            {
                SessionInfoV6 information = new SessionInfoV6();
                information.SessionID = reader.ReadUInt32();
                information.StartTime = DateTime.FromBinary(reader.ReadInt64());
                information.EndTime = DateTime.FromBinary(reader.ReadInt64());
                // The result is always a SummarizedSessionV4 holding a SessionInfoV6. The
                // initializer reads Suspect here, before TherapyMode on the next line, matching
                // the writer, which puts the bool ahead of the mode int.
                read = new SummarizedSessionV4 { Information = information, Suspect = reader.ReadBoolean() };
                // The int is cast without a range check, so a number outside TherapyModes stays as
                // that raw value.
                information.TherapyMode = (TherapyModes)reader.ReadInt32();
            });
            if (status == EncoreBinarySerializationStatus.Success)
            {
                session = read;
            }

            return status;
        }

        public static EncoreBinarySerializationStatus DeSerializeDaySummarization(ImEncoreBinarySerialized serialized, ref SummarizedDay day)
        {
            SummarizedDay read = null;
            EncoreBinarySerializationStatus status = Read(serialized, EncoreBinarySerializedTypes.SerializedDaySummarizationV8, reader =>
            {
                // C# evaluates constructor arguments left to right, so the date, the start-of-day
                // ticks and the offset are read in the order Serialize wrote them.
                read = new SummarizedDay(DateTime.FromBinary(reader.ReadInt64()), new TimeSpan(reader.ReadInt64()), reader.ReadDouble());
                read.BlowerTimeDuration = reader.ReadInt32();
                read.ConnectTimeDuration = reader.ReadInt32();
                read.Suspect = reader.ReadBoolean();
                read.ObstructiveApneaCount = reader.ReadInt32();
                read.HypopneaCount = reader.ReadInt32();
                read.ClearAirwayApneaCount = reader.ReadInt32();
                read.LargeLeakSeconds = reader.ReadSingle();
                read.PeriodicBreathingSeconds = reader.ReadSingle();
                read.AverageLeak = reader.ReadSingle();
                read.AverageCPAP = reader.ReadSingle();
                read.AverageEPAP = reader.ReadSingle();
                read.AverageIPAP = reader.ReadSingle();
                read.NinetyPctCPAP = reader.ReadSingle();
                read.NinetyPctEPAP = reader.ReadSingle();
                read.NinetyPctIPAP = reader.ReadSingle();
                read.AutoCPAPPeakAverage = reader.ReadSingle();
            });
            if (status == EncoreBinarySerializationStatus.Success)
            {
                day = read;
            }

            return status;
        }

        /// <summary>
        /// Reads health stats written by Serialize(HealthStats, ...).
        /// </summary>
        internal static HealthStatsV3 ReadHealthStats(byte[] data)
        {
            // Takes bare bytes with no type tag and no exception handling: a short array throws
            // EndOfStreamException to the caller, which
            // EncoreTypeSerializer.DeSerializeHealthStats turns into ConversionFailure through its
            // own Read.
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                HealthStatsV3 stats = new HealthStatsV3 { Date = DateTime.FromBinary(reader.ReadInt64()) };
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    HealthNotificationStatistics key = (HealthNotificationStatistics)reader.ReadInt32();
                    stats.Stats[key] = reader.ReadDouble();
                }

                return stats;
            }
        }

        private static EncoreBinarySerializationStatus Write(EncoreBinarySerializedTypes type, ref ImEncoreBinarySerialized serialized, Action<BinaryWriter> write)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Disposing the writer flushes it into the stream; ToArray still works after
                    // the writer has closed the MemoryStream.
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        write(writer);
                    }

                    if (serialized == null)
                    {
                        serialized = new ImEncoreBinarySerialized();
                    }

                    serialized.VersionedType = type;
                    serialized.SerializedData = stream.ToArray();
                    return EncoreBinarySerializationStatus.Success;
                }
            }
            catch (NullReferenceException)
            {
                return EncoreBinarySerializationStatus.Failure;
            }
        }

        private static EncoreBinarySerializationStatus Read(ImEncoreBinarySerialized serialized, EncoreBinarySerializedTypes type, Action<BinaryReader> read)
        {
            // A tag from another format gives UnsupportedType before any byte is read, so a day
            // blob passed to the session reader is refused rather than misparsed.
            if (serialized == null || serialized.SerializedData == null)
            {
                return EncoreBinarySerializationStatus.Failure;
            }

            if (serialized.VersionedType != type)
            {
                return EncoreBinarySerializationStatus.UnsupportedType;
            }

            // Data shorter than the layout ends in EndOfStreamException and Failure; bytes left
            // over after the lambda are ignored, and other exceptions, such as an out-of-range
            // DateTime.FromBinary value, are not caught.
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(serialized.SerializedData)))
                {
                    read(reader);
                }

                return EncoreBinarySerializationStatus.Success;
            }
            catch (EndOfStreamException)
            {
                return EncoreBinarySerializationStatus.Failure;
            }
        }
    }
}
