/*
 * Numbered from 1, so an unset value of 0 matches no member.
 */
namespace Encore.EDI.DataContainers.Types.Interaction
{
    public enum DeviceSettingType
    {
        Epap = 1,
        Ipap = 2,
        EpapHighV21 = 3,
        EpapLowV21 = 4,
        IpapHighV21 = 5,
        IpapLowV21 = 6
    }
}
