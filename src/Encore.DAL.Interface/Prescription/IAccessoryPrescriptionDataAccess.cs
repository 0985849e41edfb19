/*
 * Reads one accessory prescription by interaction or prescription ID, or a list of them for a
 * patient.
 */
using System.Collections.Generic;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface.Prescription
{
    public interface IAccessoryPrescriptionDataAccess
    {
        AccessoryPrescriptionData LoadByInteractionID(int interactionID);
        IList<AccessoryPrescriptionData> LoadByPatientID(int patientID);
        AccessoryPrescriptionData LoadByPrescriptionID(int prescriptionID);
    }
}
