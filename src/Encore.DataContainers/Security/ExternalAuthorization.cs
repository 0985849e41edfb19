/*
 * An office's grant of access to another company: the granting company and office are fixed at
 * construction, while the authorized company's name, ids, type and access level and the
 * authorizing office's name and GUID are set afterwards.
 */
using System;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// Access that an office grants to another company.
    /// </summary>
    public class ExternalAuthorization
    {
        public ExternalAuthorization(int companyId, int officeId)
        {
            CompanyId = companyId;
            OfficeId = officeId;
        }

        public int CompanyId { get; private set; }

        public int OfficeId { get; private set; }

        public string AuthorizedCompanyName { get; set; }

        public int AuthorizedCompanyId { get; set; }

        public Guid AuthorizedCompanyGuid { get; set; }

        public AccessLevelTypes AuthorizedAccessLevelType { get; set; }

        public CompanyTypes AuthorizedCompanyType { get; set; }

        public string AuthorizingOfficeName { get; set; }

        public Guid AuthorizingOfficeGuid { get; set; }
    }
}
