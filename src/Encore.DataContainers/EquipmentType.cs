namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of a piece of equipment, stored as its number (EquipmentTypeID).
    /// </summary>
    public enum EquipmentType
    {
        Mask = 1,
        Humidifier = 2,
        Accessory = 3
    }
}
