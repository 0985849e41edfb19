/*
 * Flat row from a company search. It holds company fields with address and phone columns inline,
 * in place of Company's Address and ContactMethods objects, and adds resupply and SleepMapper
 * flags that Company does not carry.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public class CompanySearchView
    {
        public int CompanyID { get; set; }

        public System.Guid Guid { get; set; }

        public string CompanyName { get; set; }

        public CompanyTypes CompanyType { get; set; }

        public string SoldToCompanyId { get; set; }

        public string ShipToCompanyId { get; set; }

        public string Csr { get; set; }

        public bool IsDeleted { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        public string Phone { get; set; }

        public bool ResupplyEnabled { get; set; }

        public bool SleepMapperEnabled { get; set; }

        /// <summary>
        /// ShippedToCountry uses the Country type, whereas the Country property above is free text.
        /// </summary>
        public Country ShippedToCountry { get; set; }
    }
}
