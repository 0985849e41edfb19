/*
 * Outreach counts for one year and month: available, completed and still active.
 */
namespace Encore.DataContainers.SR
{
    public class SRMonthlyOutreachStatistic
    {
        public int OutreachYear { get; set; }

        public int OutreachMonth { get; set; }

        public int OutreachAvailable { get; set; }

        public int OutreachCompleted { get; set; }

        public int OutreachActive { get; set; }
    }
}
