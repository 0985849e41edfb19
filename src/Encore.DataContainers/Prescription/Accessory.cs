namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A accessory of a company's equipment list.
    /// </summary>
    public class Accessory : EquipmentData
    {
        public Accessory()
            : base(EquipmentType.Accessory)
        {
        }
    }
}
