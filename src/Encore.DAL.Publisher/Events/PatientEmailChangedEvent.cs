using System;

namespace Encore.DAL.Publisher.Events
{
    /// <summary>
    /// Published when a patient's e-mail address has been set or changed.
    /// </summary>
    public class PatientEmailChangedEvent
    {
        public PatientEmailChangedEvent(Guid patientGuid)
        {
            PatientGuid = patientGuid;
        }

        public Guid PatientGuid { get; private set; }
    }
}
