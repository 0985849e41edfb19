namespace Encore.DataContainers
{
    public class ShortFOSQData : QuestionnaireData
    {
        public double Score { get; set; }

        public override InteractionTypes InteractionType
        {
            get { return InteractionTypes.ShortFOSQ; }
        }
    }
}
