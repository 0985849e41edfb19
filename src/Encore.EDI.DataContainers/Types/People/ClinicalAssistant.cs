/*
 * A clinical assistant account: names, title, user name, office Guid, external id, active flag and
 * role list. Clinician and User have the same eleven properties but share no base type, so none
 * can stand in for another.
 */
using System;
using System.Collections.Generic;

namespace Encore.EDI.DataContainers.Types.People
{
    public class ClinicalAssistant
    {
        public bool Active { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string Title { get; set; }

        public string EntityId { get; set; }

        public string UserName { get; set; }

        public DateTime LastUpdate { get; set; }

        public Guid OfficeGuid { get; set; }

        public string ExternalID { get; set; }

        public List<Encore.DataContainers.Security.EncoreRoleType> UserRoles { get; set; }
    }
}
