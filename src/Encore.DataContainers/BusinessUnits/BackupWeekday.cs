/*
 * Weekday of a scheduled backup, numbered from Sunday = 0 like System.DayOfWeek.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public enum BackupWeekday
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6
    }
}
