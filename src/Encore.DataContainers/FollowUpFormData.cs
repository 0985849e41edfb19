/*
 * A follow-up form interaction, typed as FUF, with an integer score and the creator's first and
 * last name.
 */
namespace Encore.DataContainers
{
    public class FollowUpFormData : QuestionnaireData
    {
        public FollowUpFormData()
        {
            InteractionType = InteractionTypes.FUF;
        }

        public int Score { get; set; }

        public string CreatedByFirstName { get; set; }

        public string CreatedByLastName { get; set; }
    }
}
