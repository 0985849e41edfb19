/*
 * The order in which month, day and year are written in a date's text.
 */
namespace Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging
{
    public enum DateTimeFormat
    {
        MM_dd_yyyy,
        dd_MM_yyyy,
        yyyy_MM_dd
    }
}
