/*
 * Each search takes a single string and returns matching user profiles; the last two methods list
 * administrators for a company or for an office.
 */
using System.Collections.Generic;
using Encore.DataContainers.People;

namespace Encore.DAL.Interface.ProductSupport
{
    /// <summary>
    /// User searches for product support.
    /// </summary>
    public interface IProductSupportUserDataAccess
    {
        IEnumerable<UserPersonProfile> SearchUsersByFirstName(string name);

        IEnumerable<UserPersonProfile> SearchUsersByUserName(string userName);

        IEnumerable<UserPersonProfile> SearchUsersByLastName(string userName);

        IEnumerable<UserPersonProfile> SearchUsersByShipToNumber(string shipToNumber);

        IEnumerable<UserPersonProfile> SearchUsersByCompany(string company);

        IEnumerable<UserPersonProfile> SearchUsersByPostalCode(string postalCode);

        IEnumerable<UserPersonProfile> SearchUsersByOffice(string office);

        /// <summary>
        /// Keyed by int company ID, while GetOfficeAdminUsersForUserName starts from a username.
        /// </summary>
        IEnumerable<UserPersonProfile> GetCompanyAdminUsersForCompany(int companyID);

        IEnumerable<UserPersonProfile> GetOfficeAdminUsersForUserName(string userName);
    }
}
