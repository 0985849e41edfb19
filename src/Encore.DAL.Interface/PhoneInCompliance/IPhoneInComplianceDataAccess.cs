/*
 * Loads phone-in compliance data by interaction or patient ID, and saves it with a username.
 */
using Encore.DataContainers;

namespace Encore.DAL.Interface.PhoneInCompliance
{
    public interface IPhoneInComplianceDataAccess
    {
        PhoneInComplianceInteractionData LoadByInteractionID(int interactionID);

        PhoneInComplianceInteractionData LoadByPatientID(int patientID);

        void Save(PhoneInComplianceInteractionData dataContainer, string username);
    }
}
