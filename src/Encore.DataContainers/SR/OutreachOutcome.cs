/*
 * Result recorded for an outreach; None is 0, and values 2 to 5 name call-back delays.
 */
namespace Encore.DataContainers.SR
{
    public enum OutreachOutcome
    {
        None = 0,
        Ordered = 1,
        Call_Back_In_2_Days = 2,
        Call_Back_In_1_Month = 3,
        Call_Back_In_2_Months = 4,
        Call_Back_In_4_Months = 5,
        All_Masks_Issues = 6
    }
}
