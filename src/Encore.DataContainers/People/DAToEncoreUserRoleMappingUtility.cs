using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// Maps the database's role ids (Role.RoleID) to EncoreRoleType and back.
    /// </summary>
    public static class DAToEncoreUserRoleMappingUtility
    {
        // Role ids as the EDI export's T-SQL numbers them (clinician 1, office administrator 5, clinical assistant 8);
        // chosen for the rest: administrator 2, physician 3, company administrator 6.
        private static readonly int[,] RoleIds =
        {
            { (int)EncoreRoleType.Clinician, 1 },
            { (int)EncoreRoleType.Administrator, 2 },
            { (int)EncoreRoleType.Physician, 3 },
            { (int)EncoreRoleType.OfficeAdministrator, 5 },
            { (int)EncoreRoleType.CompanyAdministrator, 6 },
            { (int)EncoreRoleType.ClinicalAssistant, 8 }
        };

        /// <summary>
        /// 0 for None.
        /// </summary>
        public static int mapEAtoDAUserRoles(EncoreRoleType roleType)
        {
            for (int i = 0; i < RoleIds.GetLength(0); i++)
            {
                if (RoleIds[i, 0] == (int)roleType)
                {
                    return RoleIds[i, 1];
                }
            }
            return 0;
        }

        /// <summary>
        /// The EDI role type has the values of the same-named EncoreRoleType.
        /// </summary>
        public static int mapEAtoDAUserRoles(Encore.EDI.DataContainers.EncoreRoleType roleType)
        {
            return mapEAtoDAUserRoles((EncoreRoleType)(int)roleType);
        }

        /// <summary>
        /// None for an id no role type has.
        /// </summary>
        public static EncoreRoleType mapDAtoEAUserRoles(int roleId)
        {
            for (int i = 0; i < RoleIds.GetLength(0); i++)
            {
                if (RoleIds[i, 1] == roleId)
                {
                    return (EncoreRoleType)RoleIds[i, 0];
                }
            }
            return EncoreRoleType.None;
        }
    }
}
