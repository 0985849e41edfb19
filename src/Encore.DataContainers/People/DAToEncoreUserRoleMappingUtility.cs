using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// Maps the database's role ids (Role.RoleID) to EncoreRoleType and back.
    /// </summary>
    public static class DAToEncoreUserRoleMappingUtility
    {
        public static int mapEAtoDAUserRoles(EncoreRoleType roleType)
        {
            return (int)roleType;
        }

        /// <summary>
        /// The EDI role type has the values of the same-named EncoreRoleType.
        /// </summary>
        public static int mapEAtoDAUserRoles(Encore.EDI.DataContainers.EncoreRoleType roleType)
        {
            return (int)roleType;
        }

        /// <summary>
        /// None for an id no role type has.
        /// </summary>
        public static EncoreRoleType mapDAtoEAUserRoles(int roleId)
        {
            return System.Enum.IsDefined(typeof(EncoreRoleType), roleId) ? (EncoreRoleType)roleId : EncoreRoleType.None;
        }
    }
}
