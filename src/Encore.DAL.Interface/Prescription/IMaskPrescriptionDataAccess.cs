/*
 * Loads mask prescription data by interaction, patient or prescription ID, returning one container
 * each.
 */
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface.Prescription
{
    public interface IMaskPrescriptionDataAccess
    {
        MaskPrescriptionData LoadByInteractionID(int interactionID);
        MaskPrescriptionData LoadByPatientID(int patientID);
        MaskPrescriptionData LoadByPrescriptionID(int prescriptionID);
    }
}
