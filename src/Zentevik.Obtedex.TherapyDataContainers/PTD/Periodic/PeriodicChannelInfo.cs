/*
 * Describes a sampled channel: the signal it carries, when its first sample was taken and its
 * sample rate.
 */
using System;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic
{
    public class PeriodicChannelInfo
    {
        public PeriodicChannelTypes ChannelType { get; set; }

        public DateTime StartTime { get; set; }

        public double SamplesPerSecond { get; set; }
    }
}
