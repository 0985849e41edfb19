/*
 * Holds an invitation that a user sends a physician by email. The constructor fixes the inviter
 * and company, which cannot change afterward. The email address and text can still be changed
 * later. EmailText starts as an empty string, not null.
 */
using System;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// An invitation a user sends a physician by email to sign up.
    /// </summary>
    public class PhysicianInvitation
    {
        public PhysicianInvitation(int inviterUserId, int companyId, string physicianEmail)
        {
            InviterUserId = inviterUserId;
            CompanyId = companyId;
            PhysicianEmail = physicianEmail;
            EmailText = string.Empty;
        }

        /// <summary>
        /// Not set by the constructor, so it is Guid.Empty until a caller assigns it.
        /// </summary>
        public Guid InvitationGuid { get; set; }

        public int InviterUserId { get; private set; }

        public int CompanyId { get; private set; }

        public string PhysicianEmail { get; set; }

        public string EmailText { get; set; }

        public DateTime DateCreated { get; set; }

        public bool Deleted { get; set; }
    }
}
