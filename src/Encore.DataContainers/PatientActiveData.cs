namespace Encore.DataContainers
{
    /// <summary>
    /// The interaction that made a patient active.
    /// </summary>
    public class PatientActiveData : InteractionData
    {
        public PatientActiveData()
        {
            InteractionType = InteractionTypes.PatientActive;
        }

        public int InteractionCompanyID { get; set; }
    }
}
