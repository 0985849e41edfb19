/*
 * Declares loading FOSQ data by interaction or patient ID and saving it with a username.
 */
using Encore.DataContainers;

namespace Encore.DAL.Interface.FOSQ
{
    public interface IFOSQDataAccess
    {
        FOSQData LoadByInteractionID(int interactionID);

        FOSQData LoadByPatientID(int patientID);

        void Save(FOSQData dataContainer, string username);
    }
}
