/*
 * Company kinds as fixed integers, with None = 0 as the default.
 */
namespace Encore.DataContainers
{
    public enum CompanyTypes
    {
        None = 0,
        HomeCare = 1,
        SleepLab = 2,
        Clinic = 3,
        Referral = 4
    }
}
