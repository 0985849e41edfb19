/*
 * Implements IIdentity for a signed-in user: name and password bytes are set only through the
 * constructors, while user, company, office, access filter, person and country details are
 * settable afterwards.
 */
using System;
using System.Security.Principal;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// The signed-in user: name, password hash, company and office.
    /// </summary>
    public class EncoreIdentity : IIdentity
    {
        public EncoreIdentity(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Chains to the name constructor first; with the one-argument form, Password stays null.
        /// </summary>
        public EncoreIdentity(string name, byte[] password)
            : this(name)
        {
            Password = password;
        }

        public string Name { get; private set; }

        public byte[] Password { get; private set; }

        public string AuthenticationType
        {
            get { return "Encore"; }
        }

        /// <summary>
        /// Any non-empty name counts as authenticated, so new EncoreIdentity("x") reports true even
        /// without a password, and new EncoreIdentity("") reports false.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return !string.IsNullOrEmpty(Name); }
        }

        public int UserId { get; set; }

        public int CompanyId { get; set; }

        public CompanyTypes CompanyType { get; set; }

        public int OfficeId { get; set; }

        public OfficeTypes OfficeType { get; set; }

        public PatientAccessFilter PatientAccessFilter { get; set; }

        public Guid PersonGuid { get; set; }

        public Country OfficeCountry { get; set; }

        public Country CompanyCountry { get; set; }
    }
}
