namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// The user roles as the EDI interface names them; each has the value of the same-named
    /// Encore.DataContainers.Security.EncoreRoleType.
    /// </summary>
    public enum EncoreRoleType
    {
        None = 0,
        Administrator = 1,
        Clinician = 2,
        Physician = 3,
        ClinicalAssistant = 4,
        OfficeAdministrator = 5,
        CompanyAdministrator = 6
    }
}
