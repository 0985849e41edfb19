/*
 * How often a scheduled backup runs; 0 names no member.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public enum BackupReoccurance
    {
        Daily = 1,
        Weekly = 2
    }
}
