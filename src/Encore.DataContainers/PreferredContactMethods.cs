namespace Encore.DataContainers
{
    /// <summary>
    /// How a patient prefers to be contacted (column PatientPreferredContactMethodID).
    /// </summary>
    public enum PreferredContactMethods
    {
        None = 0,
        Phone = 1,
        Email = 2,
        Mail = 3
    }
}
