/*
 * An office as exchanged over EDI: its name, address, phone, fax, email, web and contact fields.
 * It also holds an active flag, office kind, time zone, last-update time, and both an entity id
 * and an external id.
 */
using System;

namespace Encore.EDI.DataContainers.Types.BusinessUnits
{
    public class Office
    {
        public bool Active { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string AlternatePhone { get; set; }

        public string City { get; set; }

        public string ContactName { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public string EntityId { get; set; }

        public string Fax { get; set; }

        public DateTime LastUpdate { get; set; }

        public string OfficeName { get; set; }

        /// <summary>
        /// OfficeType declares no names, so this holds a plain number.
        /// </summary>
        public OfficeType OfficeType { get; set; }

        public string PostalCode { get; set; }

        public string State { get; set; }

        public Encore.EDI.DataContainers.TimeZones TimeZone { get; set; }

        public string Url { get; set; }

        public string WorkPhone { get; set; }

        public string ExternalID { get; set; }
    }
}
