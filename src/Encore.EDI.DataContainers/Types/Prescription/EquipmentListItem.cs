/*
 * A short equipment row with its type as a plain int id.
 */
namespace Encore.EDI.DataContainers.Types.Prescription
{
    public class EquipmentListItem
    {
        public string Description { get; set; }

        public int EquipmentTypeId { get; set; }

        public bool Deleted { get; set; }
    }
}
