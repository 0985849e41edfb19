/*
 * Pairs a found company with the categories its search matched, and maps a category name to its
 * CompanySearchCategory.
 */
using System;
using System.Collections.Generic;

namespace Encore.DataContainers.BusinessUnits
{
    public class CompanySearchResult
    {
        public CompanySearchResult(Company company, List<CompanySearchCategory> searchCategories)
        {
            Company = company;
            SearchCategories = searchCategories;
        }

        public Company Company { get; set; }

        public List<CompanySearchCategory> SearchCategories { get; set; }

        /// <summary>
        /// The category of the name (any case, surrounding blanks ignored); None for an unknown one.
        /// </summary>
        public static CompanySearchCategory EncodeSearchCategory(string category)
        {
            CompanySearchCategory result;
            // Null becomes empty, which fails to parse. Numeric text parses too, and IsDefined
            // rejects numbers with no member: "6" gives PostalCode, while "99" gives None.
            return Enum.TryParse((category ?? string.Empty).Trim(), true, out result) && Enum.IsDefined(typeof(CompanySearchCategory), result)
                ? result
                : CompanySearchCategory.None;
        }
    }
}
