namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of record a user-defined field belongs to; the number is the stored FieldNameSpaceID.
    /// </summary>
    public enum UserFieldDefinitionEntity : short
    {
        Patient = 1,
        Office = 2,
        Physician = 3,
        Clinician = 4,
        Sleeplab = 5,
        Insurance = 6
    }
}
