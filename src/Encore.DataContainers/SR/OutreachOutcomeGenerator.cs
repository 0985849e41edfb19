/*
 * Who set an outreach outcome; there is no 0 member, so an unset SROutreach.OutcomeGenerator holds
 * an unnamed 0.
 */
namespace Encore.DataContainers.SR
{
    public enum OutreachOutcomeGenerator
    {
        OutreachEngine = 1,
        User = 2
    }
}
