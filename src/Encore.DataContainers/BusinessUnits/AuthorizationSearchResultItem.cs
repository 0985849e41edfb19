/*
 * Describes one company and office found by an authorization search, with the company's address
 * and phone, the access level and the categories the search matched. The enum and numeric forms of
 * company type and of access level are separate properties, and nothing here keeps them in step.
 * SetSearchCategories fills the list from a comma-separated string through
 * CompanySearchResult.EncodeSearchCategory.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.Security;

namespace Encore.DataContainers.BusinessUnits
{
    public class AuthorizationSearchResultItem
    {
        public AuthorizationSearchResultItem()
        {
            SearchCategories = new List<CompanySearchCategory>();
        }

        public int CompanyId { get; set; }

        public Guid CompanyGuid { get; set; }

        public string CompanyName { get; set; }

        public CompanyTypes CompanyType { get; set; }

        public int CompanyTypeId { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        public string WorkPhone { get; set; }

        public bool SetupComplete { get; set; }

        public int OfficeId { get; set; }

        public Guid OfficeGuid { get; set; }

        public string OfficeName { get; set; }

        public AccessLevelTypes AccessLevel { get; set; }

        public int AccessLevelId { get; set; }

        public List<CompanySearchCategory> SearchCategories { get; set; }

        /// <summary>
        /// Reads the categories a search matched from their comma-separated names.
        /// </summary>
        public void SetSearchCategories(string categories)
        {
            SearchCategories.Clear();
            // A null string is read as empty, which splits into one empty name that maps to None
            // and is skipped. For example, "City, city,Foo" gives [City]: both city names parse to
            // City, the second is dropped as a duplicate, and Foo maps to None.
            foreach (string name in (categories ?? string.Empty).Split(','))
            {
                CompanySearchCategory category = CompanySearchResult.EncodeSearchCategory(name);
                if (category != CompanySearchCategory.None && !SearchCategories.Contains(category))
                {
                    SearchCategories.Add(category);
                }
            }
        }
    }
}
