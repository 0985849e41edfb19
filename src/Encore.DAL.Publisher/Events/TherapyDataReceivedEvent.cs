using System;

namespace Encore.DAL.Publisher.Events
{
    /// <summary>
    /// Published when therapy data arrives for a patient (or is moved to one).
    /// </summary>
    public class TherapyDataReceivedEvent
    {
        public TherapyDataReceivedEvent(Guid interactionGuid, Guid patientGuid)
        {
            InteractionGuid = interactionGuid;
            PatientGuid = patientGuid;
        }

        public Guid InteractionGuid { get; private set; }

        public Guid PatientGuid { get; private set; }
    }
}
