namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A mask of a company's equipment list.
    /// </summary>
    public class Mask : EquipmentData
    {
        public Mask()
            : base(EquipmentType.Mask)
        {
        }
    }
}
