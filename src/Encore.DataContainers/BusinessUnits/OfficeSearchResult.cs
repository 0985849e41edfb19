/*
 * One office found by a search: its id, name, type, city, state and postal code, and whether it is
 * registered.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeSearchResult
    {
        public int OfficeID { get; set; }

        public string OfficeName { get; set; }

        public OfficeTypes OfficeType { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public bool IsRegistered { get; set; }
    }
}
