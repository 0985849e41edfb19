namespace Encore.DataContainers.UserFields
{
    /// <summary>
    /// A system field (SystemFieldsID) whose label and required flag a company can set.
    /// </summary>
    public enum SystemFieldDefinitionID
    {
        None = 0
    }
}
