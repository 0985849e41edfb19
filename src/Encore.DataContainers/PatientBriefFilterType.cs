namespace Encore.DataContainers
{
    /// <summary>
    /// Which of a clinician's patients a brief list holds (sent as its number as @filter).
    /// </summary>
    public enum PatientBriefFilterType
    {
        All = 0,
        WithNotifications = 1,
        WithoutNotifications = 2
    }
}
