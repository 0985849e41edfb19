namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A humidifier of a company's equipment list.
    /// </summary>
    public class Humidifier : EquipmentData
    {
        public Humidifier()
            : base(EquipmentType.Humidifier)
        {
        }
    }
}
