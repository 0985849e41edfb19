using System;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The events that raise notifications, combinable; stored as NotificationEventID.
    /// </summary>
    [Flags]
    public enum NotificationEvent
    {
        None = 0
    }
}
