/*
 * Finds equipment by user, equipment type and description, and inserts new equipment together with
 * a username.
 */
using Encore.DataContainers;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface.Prescription
{
    public interface IEquipmentDataAccess
    {
        EquipmentData LoadByDescription(string userName, EquipmentType equipmentType, string equipmentDescription);
        void InsertEquipment(EquipmentData equipmentData, string userName);
    }
}
