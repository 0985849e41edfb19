/*
 * Contact state of an outreach, as held by SROutreach and SRPatientOutreach, with values 0 to 2.
 */
namespace Encore.DataContainers.SR
{
    public enum OutreachContactStatus
    {
        NotContacted = 0,
        Contacted = 1,
        Connected = 2
    }
}
