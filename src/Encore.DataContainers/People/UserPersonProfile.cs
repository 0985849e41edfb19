/*
 * Pairs a username with the person behind the account. It also holds the password, active and
 * locked state, access filter, external id and a set of extra fields. The one-argument constructor
 * creates a new Person, so WhoAmI is not null unless a caller passes null. Status is not stored on
 * its own: it is worked out from Inactive each time it is read.
 */
using System.Collections.Generic;
using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A user account and the person behind it.
    /// </summary>
    public class UserPersonProfile
    {
        /// <summary>
        /// Chains to the two-argument constructor with a new empty Person.
        /// </summary>
        public UserPersonProfile(string username)
            : this(username, new Person())
        {
        }

        public UserPersonProfile(string username, Person whoAmI)
        {
            Username = username;
            WhoAmI = whoAmI;
            // Starts as an empty dictionary, so callers can add fields without a null check.
            UserDefinedFields = new Dictionary<string, object>();
        }

        public string Username { get; set; }

        public Person WhoAmI { get; set; }

        public string Password { get; set; }

        public bool Inactive { get; set; }

        /// <summary>
        /// Inactive or Active, as Inactive says.
        /// </summary>
        public UserStatus Status
        {
            // Returns only Active or Inactive and never All, even after All has been assigned.
            get { return Inactive ? UserStatus.Inactive : UserStatus.Active; }
            // Setting All or Active makes Inactive false, so reading Status afterward gives
            // Active. For example, setting Status to All and then reading it back gives Active.
            set { Inactive = value == UserStatus.Inactive; }
        }

        public bool Locked { get; set; }

        public PatientAccessFilter PatientAccessFilter { get; set; }

        public string ExternalId { get; set; }

        public IDictionary<string, object> UserDefinedFields { get; set; }
    }
}
