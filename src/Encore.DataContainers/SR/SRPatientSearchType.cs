/*
 * Filters for a resupply patient search; unnumbered, so values run from 0 to 3.
 */
namespace Encore.DataContainers.SR
{
    public enum SRPatientSearchType
    {
        PATIENT_AWAITING_INFO_ENTRY_AND_DATE_AND_DO_NOT_CONTACT,
        DO_NOT_CONTACT,
        PATIENT_WITH_FUTURE_DATE,
        PATIENT_WITH_PENDING_OUTREACH
    }
}
