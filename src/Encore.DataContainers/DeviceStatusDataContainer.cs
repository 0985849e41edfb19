/*
 * Holds what a device last reported about its trial state and capabilities, keyed by its serial
 * number, model and firmware version.
 */
namespace Encore.DataContainers
{
    /// <summary>
    /// A device's trial state and capabilities as last reported.
    /// </summary>
    public class DeviceStatusDataContainer
    {
        public string DeviceSerialNumber { get; set; }

        public string UnitModelNumber { get; set; }

        public string DeviceFirmwareVersion { get; set; }

        /// <summary>
        /// Trial day counts; null means there is no value, which differs from zero.
        /// </summary>
        public int? TotalAutoIQTrialDays { get; set; }

        public int? AutoTrialRxDaysIssued { get; set; }

        public int? AutoTrialRxDaysUsed { get; set; }

        /// <summary>
        /// Nullable flags: null stands for unknown, apart from false, so check HasValue before
        /// reading Value.
        /// </summary>
        public bool? MinimumTherapyHoursAchieved { get; set; }

        public bool? ContinuousTherapyHoursAchieved { get; set; }

        public bool? IsInAutoTrialMode { get; set; }

        public bool? IsInCPAPCheckMode { get; set; }

        /// <summary>
        /// Capability flags follow the same rule, where null means unknown rather than incapable.
        /// </summary>
        public bool? AutoBiLevelTrialCapable { get; set; }

        public bool? BiLevelTrialCapable { get; set; }

        public bool? AutoTrialCapable { get; set; }

        public bool? CPAPCheckCapable { get; set; }

        public bool? GPAPCapable { get; set; }

        public bool? AutoModeCapable { get; set; }

        public bool? SuperComplianceCapable { get; set; }
    }
}
