/*
 * Declares company administration data access. It covers reading one or all companies, searching
 * by name, ship-to or sold-to ID, username or office postal code, updating, activating and
 * deactivating companies, and reading country settings.
 */
using System.Collections.Generic;
using Encore.DataContainers.BusinessUnits;
using Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging;

namespace Encore.DAL.Interface.ProductSupport
{
    public interface ICompanyDataAccess
    {
        void RemoveCompaniesBiLevelTrialCanidates(int companyID);

        Company GetCompany(int companyId);

        IEnumerable<Company> GetAllCompanies();

        /// <summary>
        /// Each search takes one string and returns CompanySearchView rows instead of Company
        /// objects.
        /// </summary>
        IEnumerable<CompanySearchView> SearchCompaniesByCompanyName(string companyName);

        IEnumerable<CompanySearchView> SearchCompaniesByShipToCompanyID(string shipToCompanyID);

        IEnumerable<CompanySearchView> SearchCompaniesBySoldToCompanyID(string soldToCompanyID);

        IEnumerable<CompanySearchView> SearchCompaniesByUserName(string username);

        IEnumerable<CompanySearchView> SearchCompaniesByOfficePostalCode(string postalCode);

        void UpdateCompany(Company company);

        void ActivateCompany(int companyID);

        void DeactivateCompany(int companyID);

        IList<CountryData> GetInstanceCountries();

        /// <summary>
        /// Reads a DateTimeFormat for the country linked to the company ID.
        /// </summary>
        DateTimeFormat GetCountryDateTimeFormatByCompanyID(int companyID);
    }
}
