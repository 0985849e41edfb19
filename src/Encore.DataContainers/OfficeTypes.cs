/*
 * Office kinds numbered 1–8; NullOption (0) and Any (99) fall outside that range.
 */
namespace Encore.DataContainers
{
    public enum OfficeTypes
    {
        NullOption = 0,
        Office = 1,
        SleepLab = 2,
        HomeCare = 3,
        Clinic = 4,
        GroupPractice = 5,
        DMEOFFICE = 6,
        CinicalsOffice = 7,
        ResDBA = 8,
        Any = 99
    }
}
