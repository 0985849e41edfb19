/*
 * User roles with values fixed at 0 to 6, None being 0.
 */
namespace Encore.DataContainers.Security
{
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
