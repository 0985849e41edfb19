namespace Encore.DataContainers
{
    public class ESSData : QuestionnaireData
    {
        public int Score { get; set; }

        public override InteractionTypes InteractionType
        {
            get { return InteractionTypes.ESS; }
        }
    }
}
