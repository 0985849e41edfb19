using System;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A notification raised for a patient, a company or a physician.
    /// </summary>
    public class Notification
    {
        public int ID { get; set; }

        public NotificationType Type { get; set; }

        public NotificationCategory Category { get; set; }

        public NotificationEvent Reason { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? EffectiveDateRangeStart { get; set; }

        public DateTime? EffectiveDateRangeEnd { get; set; }

        public string Data { get; set; }
    }
}
