/*
 * Manages links to outside companies and offices: company authorizations with access levels,
 * registered physician and sleep lab mappings, and searches over external companies, offices and
 * active authorizations. Authorization inserts take integer ids, while authorization deletes and
 * access level updates take company and office Guids. Physician and sleep lab mappings are added
 * and removed by integer id.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;

namespace Encore.DAL.Interface
{
    public interface IExternalEntityDataAccess
    {
        void InsertCompanyAuthorization(int authorizedCompanyId, int authorizedOfficeId, int accessLevelId);

        void InsertRegisteredPhysicianMapping(int physicianID);

        void InsertRegisteredSleepLabMapping(int sleeplabID);

        /// <summary>
        /// Maps an external company Guid back to its integer id.
        /// </summary>
        int GetExternalCompanyIdByGuid(Guid companyGuid);

        IList<CompanySearchResult> GetExternalCompanies(string searchText);

        void DeleteCompanyAuthorization(Guid companyGuid, Guid officeGuid);

        void DeleteRegisteredPhysicianMapping(int physicianID);

        void DeleteRegisteredSleepLabMapping(int sleeplabID);

        /// <summary>
        /// The office type, the search type and the free text together select which offices are
        /// returned.
        /// </summary>
        List<Office> GetExternalOfficesByFilter(OfficeTypes officeType, OfficeSearchType searchType, string searchText);

        void UpdateAuthorizationAccessLevel(Guid companyGuid, Guid officeGuid, int accessLevel);

        IList<Physician> GetExternalRegisteredPhysicians(int companyId);

        /// <summary>
        /// Four overloads: an optional office id narrows the search, and the longer forms add an
        /// order-by field, a SortDirection and a record range from recordStart to recordEnd.
        /// </summary>
        AuthorizationSearchResult SearchActiveAuthorizations(string searchText);

        AuthorizationSearchResult SearchActiveAuthorizations(int officeId, string searchText);

        /// <summary>
        /// SortDirection comes from System.Web.UI.WebControls, which is why that namespace is
        /// imported.
        /// </summary>
        AuthorizationSearchResult SearchActiveAuthorizations(string searchText, string orderbyField, SortDirection sortDirection, int recordStart, int recordEnd);

        AuthorizationSearchResult SearchActiveAuthorizations(int officeId, string searchText, string orderbyField, SortDirection sortDirection, int recordStart, int recordEnd);
    }
}
