/*
 * Makes a role whose type is always Clinician, bound to the person given; it adds no fields of its
 * own.
 */
using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    public class ClinicalUser : EncorePersonRole
    {
        public ClinicalUser(Person person)
            : base(EncoreRoleType.Clinician, person)
        {
        }
    }
}
