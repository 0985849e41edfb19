namespace Encore.DataContainers
{
    /// <summary>
    /// Which of the user's patients a search covers.
    /// </summary>
    public enum PatientSearchType
    {
        AllPatients,
        Mine
    }
}
