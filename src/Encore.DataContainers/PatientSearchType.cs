/*
 * Names the patient lists a search can ask for.
 */
namespace Encore.DataContainers
{
    public enum PatientSearchType
    {
        /// <summary>
        /// The members have no explicit values, so they number from 0 in order; reordering them
        /// changes each number.
        /// </summary>
        AllPatients,
        Mine,
        OpenPatients,
        SearchAll,
        Archived,
        CrossAssociatedPatients,
        DispensingData,
        LowHoursOfUse,
        BadSignal,
        NotEnoughDaysOfUse,
        TherapyDiscontinued
    }
}
