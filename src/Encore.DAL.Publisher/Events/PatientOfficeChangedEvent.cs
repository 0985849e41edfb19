using System;

namespace Encore.DAL.Publisher.Events
{
    /// <summary>
    /// Published when a patient has been given an office or moved to another.
    /// </summary>
    public class PatientOfficeChangedEvent
    {
        public PatientOfficeChangedEvent(Guid patientGuid)
        {
            PatientGuid = patientGuid;
        }

        public Guid PatientGuid { get; private set; }
    }
}
