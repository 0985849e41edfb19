/*
 * Loads humidifier prescription data by interaction, patient or prescription ID, returning one
 * container each.
 */
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface.Prescription
{
    public interface IHumidifierPrescriptionDataAccess
    {
        HumidifierPrescriptionData LoadByInteractionID(int interactionID);
        HumidifierPrescriptionData LoadByPatientID(int patientID);
        HumidifierPrescriptionData LoadByPrescriptionID(int prescriptionID);
    }
}
