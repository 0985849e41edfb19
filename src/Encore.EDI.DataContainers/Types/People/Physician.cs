/*
 * A physician record with contact details, address, practice and affiliation text, a
 * UniquePhysicianId, a specialty and an external id. Unlike the staff accounts, it has no user
 * name, roles or office Guid. Specialty appears twice, as text and as an int SpecialtyID, and
 * nothing here keeps the two in step.
 */
using System;

namespace Encore.EDI.DataContainers.Types.People
{
    public class Physician
    {
        public bool Active { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public string EntityId { get; set; }

        public string Fax { get; set; }

        public string FirstName { get; set; }

        public string GroupPractice { get; set; }

        public string HospitalAffiliation { get; set; }

        public string LastName { get; set; }

        public DateTime LastUpdate { get; set; }

        public string MiddleName { get; set; }

        public string PostalCode { get; set; }

        public string Specialty { get; set; }

        public string State { get; set; }

        public string Title { get; set; }

        public string UniquePhysicianId { get; set; }

        public string Url { get; set; }

        public string WorkPhone { get; set; }

        public int SpecialtyID { get; set; }

        public string CompanyPhysicianExternalID { get; set; }
    }
}
