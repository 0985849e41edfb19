namespace Encore.DataContainers
{
    /// <summary>
    /// The interaction that made a patient inactive.
    /// </summary>
    public class PatientInactiveData : InteractionData
    {
        public PatientInactiveData()
        {
            InteractionType = InteractionTypes.PatientInactive;
        }

        public int InteractionCompanyID { get; set; }
    }
}
