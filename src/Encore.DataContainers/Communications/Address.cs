/*
 * Postal address parts held as free strings; nothing here validates or requires any of them.
 */
namespace Encore.DataContainers.Communications
{
    public class Address
    {
        public string Street1 { get; set; }

        public string Street2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }
    }
}
