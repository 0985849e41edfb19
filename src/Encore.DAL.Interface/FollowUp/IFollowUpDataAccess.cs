/*
 * Declares loading follow-up form data by interaction or patient ID and saving it with a username.
 */
using Encore.DataContainers;

namespace Encore.DAL.Interface.FollowUp
{
    public interface IFollowUpDataAccess
    {
        FollowUpFormData LoadByInteractionID(int interactionID);

        FollowUpFormData LoadByPatientID(int patientID);

        void Save(FollowUpFormData dataContainer, string username);
    }
}
