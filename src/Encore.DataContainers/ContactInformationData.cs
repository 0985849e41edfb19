/*
 * Holds one set of address, phone, email and web details, linked to a company by CompanyId; every
 * member is a plain settable property, so null or empty values pass through unchecked.
 */
namespace Encore.DataContainers
{
    public class ContactInformationData
    {
        public int Id { get; set; }

        public int CompanyId { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        public string HomePhone { get; set; }

        public string WorkPhone { get; set; }

        public string AlternatePhone { get; set; }

        public string Email { get; set; }

        public string URL { get; set; }
    }
}
