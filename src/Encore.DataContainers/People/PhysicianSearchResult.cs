/*
 * Holds one physician match: id, name, unique id, specialty, office and address as flat strings,
 * and whether the physician is registered.
 */
namespace Encore.DataContainers.People
{
    public class PhysicianSearchResult
    {
        public int ID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string UniquePhysicianId { get; set; }

        /// <summary>
        /// Holds the PhysicianSpecialty value itself; its display text comes from that enum's
        /// Description attributes.
        /// </summary>
        public PhysicianSpecialty Speciality { get; set; }

        public string PhysicianOfficeName { get; set; }

        public string PhysicianAddressStreet { get; set; }

        public string PhysicianAddressCity { get; set; }

        public string PhysicianAddressState { get; set; }

        public string PhysicianAddressPostalCode { get; set; }

        public bool IsRegistered { get; set; }
    }
}
