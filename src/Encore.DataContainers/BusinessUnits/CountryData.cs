/*
 * Links a country's description and SAP code to its Country value and its EncoreInstance.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public class CountryData
    {
        public string Description { get; set; }

        public string SAPCountryCode { get; set; }

        public Country EncoreCountryCode { get; set; }

        public EncoreInstance EncoreInstance { get; set; }
    }
}
