/*
 * Which modem field a search filters on; None is 0, and the rest follow as 1 to 4.
 */
namespace Encore.DataContainers.RDAS
{
    public enum ModemSearchFilterType
    {
        None = 0,
        EncoreID,
        ModemSerialNumber,
        DeviceSerialNumber,
        SIMNumber
    }
}
