namespace Encore.DataContainers
{
    public class FollowUpFormData : QuestionnaireData
    {
        public int Score { get; set; }

        public override InteractionTypes InteractionType
        {
            get { return InteractionTypes.FUF; }
        }
    }
}
