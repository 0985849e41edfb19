/*
 * Declares loading ESS data by interaction or patient ID and saving it with a username.
 */
using Encore.DataContainers;

namespace Encore.DAL.Interface.ESS
{
    public interface IESSDataAccess
    {
        ESSData LoadByInteractionID(int interactionID);

        ESSData LoadByPatientID(int patientID);

        void Save(ESSData dataContainer, string username);
    }
}
