/*
 * A notification about a patient: its id, GUID, type id, text and creation time, the patient's
 * name and home phone, and the id of a patient outreach.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRNotification
    {
        public int NotificationID { get; set; }

        public Guid NotificationGUID { get; set; }

        public int NotificationTypeID { get; set; }

        public int PatientID { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientMiddleName { get; set; }

        public string PatientLastName { get; set; }

        public string HomePhone { get; set; }

        public DateTime DateCreated { get; set; }

        public string NotificationText { get; set; }

        public int PatientOutreachID { get; set; }
    }
}
