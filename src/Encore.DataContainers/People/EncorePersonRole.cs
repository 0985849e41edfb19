using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A role a person has; Factory makes the right kind for a role type.
    /// </summary>
    public class EncorePersonRole
    {
        public EncorePersonRole(EncoreRoleType roleType, Person associatedPerson)
        {
            RoleType = roleType;
            AssociatedPerson = associatedPerson;
        }

        public EncoreRoleType RoleType { get; private set; }

        public Person AssociatedPerson { get; set; }

        /// <summary>
        /// A role of the type bound to the person (not added to the person's roles); null for None.
        /// </summary>
        public static EncorePersonRole Factory(EncoreRoleType roleType, Person person)
        {
            switch (roleType)
            {
                case EncoreRoleType.None:
                    return null;
                case EncoreRoleType.Physician:
                    return new Physician(person);
                case EncoreRoleType.Clinician:
                    return new ClinicalUser(person);
                default:
                    return new EncorePersonRole(roleType, person);
            }
        }

        public static EncorePersonRole Factory(Encore.EDI.DataContainers.EncoreRoleType roleType, Person person)
        {
            return Factory((EncoreRoleType)(int)roleType, person);
        }
    }
}
