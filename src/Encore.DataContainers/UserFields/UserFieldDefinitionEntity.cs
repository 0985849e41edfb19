namespace Encore.DataContainers.UserFields
{
    /// <summary>
    /// The kind of entity a user-defined field belongs to (column FieldNamespaceID).
    /// </summary>
    public enum UserFieldDefinitionEntity
    {
        Patient = 1,
        Office = 2,
        Insurance = 3,
        Sleeplab = 4,
        Physician = 5,
        Clinician = 6
    }
}
