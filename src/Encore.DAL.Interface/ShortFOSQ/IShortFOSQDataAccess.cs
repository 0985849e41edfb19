/*
 * Loads short FOSQ data by interaction or patient ID, and saves it with a username.
 */
using Encore.DataContainers;

namespace Encore.DAL.Interface.ShortFOSQ
{
    public interface IShortFOSQDataAccess
    {
        ShortFOSQData LoadByInteractionID(int interactionID);

        ShortFOSQData LoadByPatientID(int patientID);

        void Save(ShortFOSQData dataContainer, string username);
    }
}
