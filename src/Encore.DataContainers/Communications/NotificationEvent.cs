using System;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The events that raise notifications, combinable; stored as NotificationEventID.
    /// </summary>
    [Flags]
    public enum NotificationEvent
    {
        None = 0,
        TherapyDataReceived = 1,
        MessageReceived = 2,
        DeviceSettingsChanged = 4,
        PatientChanged = 8
    }
}
