/*
 * One row of user-management data: a user's names, office, status text, access filter,
 * assigned-patient count, last login and external id.
 */
using System;

namespace Encore.DataContainers
{
    public class UserManagementDetails
    {
        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string OfficeName { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Status and Active are kept as text.
        /// </summary>
        public string Active { get; set; }

        public string UserAccessFilter { get; set; }

        public string Description { get; set; }

        public int AssignedPatients { get; set; }

        public DateTime LastLogIn { get; set; }

        public string ExternalID { get; set; }
    }
}
