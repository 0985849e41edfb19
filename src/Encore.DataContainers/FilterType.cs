namespace Encore.DataContainers
{
    /// <summary>
    /// Which patient field a patient list filter value is matched against (sent by name as @FilterType).
    /// </summary>
    public enum FilterType
    {
        None,
        LastName,
        FirstName,
        FacilityPatientID,
        SerialNumber
    }
}
