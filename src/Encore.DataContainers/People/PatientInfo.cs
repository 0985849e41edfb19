/*
 * Holds a patient's basic identity, meaning id, GUID, UUID and name, and whether they are active.
 */
using System;

namespace Encore.DataContainers.People
{
    public class PatientInfo
    {
        public int PatientID { get; set; }

        public Guid PatientGuid { get; set; }

        public string PatientUUID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool IsActive { get; set; }
    }
}
