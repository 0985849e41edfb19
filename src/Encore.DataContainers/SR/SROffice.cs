/*
 * Resupply settings of one office: its name and phone, an enable flag, and whether that phone is
 * used as caller ID.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SROffice
    {
        public int CompanyID { get; set; }

        public Guid OfficeGUID { get; set; }

        public string OfficeName { get; set; }

        public bool UseOfficePhoneAsCallerID { get; set; }

        public string Phone { get; set; }

        public bool SREnabled { get; set; }
    }
}
