/*
 * Models a person together with their address, contact methods, office and the roles they hold.
 * The constructor creates every nested object and an empty role list, so callers can set nested
 * fields right away without null checks. The role list cannot be replaced, but it can still be
 * changed through Add or through Roles itself. Registration is set only through
 * SetRegistrationStatus. Physician.IsRegistered reads this person's flag, so it always matches it.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A person with address, contact methods, office and the roles the person has.
    /// </summary>
    public class Person
    {
        /// <summary>
        /// Every nested object is created here, so a new Person never has a null Address,
        /// ContactMethods, PersonsOffice or Roles.
        /// </summary>
        public Person()
        {
            Address = new Address();
            ContactMethods = new ContactMethods();
            PersonsOffice = new Office();
            Roles = new List<EncorePersonRole>();
        }

        /// <summary>
        /// Chains to the no-argument constructor first, so the nested objects exist before the
        /// names are set.
        /// </summary>
        public Person(string firstName, string lastName)
            : this()
        {
            FirstName = firstName;
            LastName = lastName;
        }

        public int Id { get; set; }

        public Guid GUID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public string Suffix { get; set; }

        public string FirstNamePronunciation { get; set; }

        public string LastNamePronunciation { get; set; }

        public DateTime? DateCreated { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public Address Address { get; set; }

        public ContactMethods ContactMethods { get; set; }

        public Office PersonsOffice { get; set; }

        /// <summary>
        /// The private setter keeps the same list instance for the whole life of the object.
        /// Callers may still add or remove items through it directly, and that path skips the null
        /// check in Add.
        /// </summary>
        public IList<EncorePersonRole> Roles { get; private set; }

        /// <summary>
        /// Can be read by anyone but changed only through SetRegistrationStatus.
        /// </summary>
        public bool IsRegistered { get; private set; }

        public void SetRegistrationStatus(bool registered)
        {
            IsRegistered = registered;
        }

        /// <summary>
        /// Adds the role (the same as Roles.Add); a null role is ignored.
        /// </summary>
        public void Add(EncorePersonRole role)
        {
            // Because of this check, passing Factory's null result for None adds nothing.
            if (role != null)
            {
                Roles.Add(role);
            }
        }

        /// <summary>
        /// The person's role of the type, or null.
        /// </summary>
        public EncorePersonRole GetPersonRole(EncoreRoleType roleType)
        {
            // Returns the first role of the type that it meets. If a type was added twice, the
            // later role is never found here. Null entries are skipped, since an entry placed
            // straight into Roles could be null.
            foreach (EncorePersonRole role in Roles)
            {
                if (role != null && role.RoleType == roleType)
                {
                    return role;
                }
            }

            return null;
        }
    }
}
