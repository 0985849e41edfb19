/*
 * Makes a Physician role bound to a person. The role has a physician id, a specialty, a hospital
 * affiliation, an external id, a sort order and a group practice. The constructor creates an empty
 * group practice office and an empty field dictionary, so neither starts null. Whether the
 * physician is registered is read from the person, not stored on the role.
 */
using System.Collections.Generic;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    public class Physician : EncorePersonRole
    {
        public Physician(Person person)
            : base(EncoreRoleType.Physician, person)
        {
            // The group practice starts as a new office already typed GroupPractice, so it is
            // never null before the caller fills it.
            GroupPractice = new Office(OfficeTypes.GroupPractice);
            UserDefinedFields = new Dictionary<string, object>();
        }

        public string UniquePhysicianId { get; set; }

        public PhysicianSpecialty PhysicianSpecialtyID { get; set; }

        public string PhysicianSpecialityDesc { get; set; }

        public string HospitalAffiliation { get; set; }

        public string ExternalId { get; set; }

        public Office GroupPractice { get; set; }

        public IDictionary<string, object> UserDefinedFields { get; set; }

        public int? SortOrder { get; set; }

        /// <summary>
        /// Reads the flag from the person, so AssociatedPerson must be set before this is read.
        /// </summary>
        public bool IsRegistered
        {
            get { return AssociatedPerson.IsRegistered; }
        }
    }
}
