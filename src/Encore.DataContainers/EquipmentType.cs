/*
 * Equipment kinds numbered from 1; zero, the default, has no name.
 */
namespace Encore.DataContainers
{
    public enum EquipmentType
    {
        Mask = 1,
        Humidifier = 2,
        Accessory = 3
    }
}
