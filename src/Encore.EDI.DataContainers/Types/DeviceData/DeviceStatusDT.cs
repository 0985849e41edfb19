/*
 * Reports a device's status. It has the same identity, trial-day and therapy-hour fields as the
 * auto-trial status, but CPAP-check flags take the place of auto-check. It adds GPAP, auto-mode
 * and super-compliance capability flags.
 */
namespace Encore.EDI.DataContainers.Types.DeviceData
{
    public class DeviceStatusDT
    {
        public string SerialNumber { get; set; }

        public string UnitModel { get; set; }

        public string DeviceFirmwareVersion { get; set; }

        public ushort TotalAutoTrialDays { get; set; }

        /// <summary>
        /// Issued and used trial days are bytes, so each ranges from 0 to 255.
        /// </summary>
        public byte AutoTrialRxDaysIssued { get; set; }

        public byte AutoTrialRxdaysUsed { get; set; }

        public bool MinimumTherapyHoursAchieved { get; set; }

        public bool ContinuousTherapyHoursAchieved { get; set; }

        public bool IsInCPAPCheckMode { get; set; }

        public bool IsInAutoTrialMode { get; set; }

        public bool AutoBiLevelTrialCapable { get; set; }

        public bool BiLevelTrialCapable { get; set; }

        public bool AutoTrialCapable { get; set; }

        public bool CPAPCheckCapable { get; set; }

        public bool GPAPCapable { get; set; }

        public bool AutoModeCapable { get; set; }

        public bool SuperComplianceCapable { get; set; }
    }
}
