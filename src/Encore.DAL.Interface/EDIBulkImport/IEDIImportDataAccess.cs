/*
 * Declares the calls an EDI import uses to insert notes, link reminders and prescriptions to
 * interactions, and find equipment by company, type and description.
 */
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface.EDIBulkImport
{
    public interface IEDIImportDataAccess
    {
        void InsertNote(Note note);

        void AddReminderInteraction(int interactionId, int reminderId, string userName);

        EquipmentData GetEDIEquipmentByDescription(int companyID, EquipmentType equipmentType, string equipmentDescription);

        void AddDownloadPrescriptionLink(int downloadInteractionId, int prescriptionInteractionId, int companyID, string userName);
    }
}
