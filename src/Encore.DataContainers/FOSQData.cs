namespace Encore.DataContainers
{
    public class FOSQData : QuestionnaireData
    {
        public double Score { get; set; }

        public override InteractionTypes InteractionType
        {
            get { return InteractionTypes.FOSQ; }
        }
    }
}
