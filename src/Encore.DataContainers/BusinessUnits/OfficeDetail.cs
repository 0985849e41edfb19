/*
 * Flat, editable form of an office with its address and phone fields inline, plus IsNew and
 * IsDirty flags that track save state. A new instance starts with IsNew set and an empty Logo
 * array, and MarkOld clears both flags.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeDetail
    {
        public OfficeDetail()
        {
            // An empty array rather than null, so a detail without a logo still has a Logo value
            // to read.
            Logo = new byte[0];
            IsNew = true;
        }

        public int OfficeId { get; set; }

        public int CompanyId { get; set; }

        public string OfficeName { get; set; }

        public OfficeTypes OfficeType { get; set; }

        public bool Registered { get; set; }

        public string AddressStreet1 { get; set; }

        public string AddressStreet2 { get; set; }

        public string AddressCity { get; set; }

        public string AddressState { get; set; }

        public string AddressPostalCode { get; set; }

        public string AddressCountry { get; set; }

        public string HomePhone { get; set; }

        public string WorkPhone { get; set; }

        public string AlternatePhone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string Url { get; set; }

        public string ContactName { get; set; }

        public TimeZone TimeZone { get; set; }

        public bool DSTObserved { get; set; }

        public string ExternalID { get; set; }

        public bool HasLogo { get; set; }

        public byte[] Logo { get; set; }

        public bool IsNew { get; set; }

        /// <summary>
        /// Nothing here sets IsDirty to true, and setting properties leaves it unchanged, so a
        /// caller must set it after edits.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Marks the detail as loaded from the database: neither new nor changed.
        /// </summary>
        public void MarkOld()
        {
            IsNew = false;
            IsDirty = false;
        }
    }
}
