using System;
using System.Collections.Generic;
using Encore.DataContainers.Communications;

namespace Encore.DataContainers.BusinessUnits
{
    public class Office
    {
        public Office()
        {
            ParentCompany = new Company();
            TimeZone = new EncoreTimeZone();
            Address = new Address();
            ContactMethods = new ContactMethods();
            Logo = new byte[0];
            UserDefinedFields = new Dictionary<string, object>();
        }

        public Office(OfficeTypes type)
            : this()
        {
            Type = type;
        }

        public Office(OfficeTypes type, string name)
            : this(type)
        {
            Name = name;
        }

        public int Id { get; set; }

        public Guid OfficeGuid { get; set; }

        public string Name { get; set; }

        public OfficeTypes Type { get; set; }

        public Company ParentCompany { get; set; }

        public EncoreTimeZone TimeZone { get; set; }

        public Address Address { get; set; }

        public ContactMethods ContactMethods { get; set; }

        /// <summary>
        /// Whether the office is to be registered along with the physician that names it.
        /// </summary>
        public bool ToBeRegistered { get; set; }

        public string ContactName { get; set; }

        public string ExternalId { get; set; }

        public string BillTo { get; set; }

        public bool HasLogo { get; set; }

        public byte[] Logo { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public int? SortOrder { get; set; }

        /// <summary>
        /// Whether the office is registered (read with the office; the first commit's lower-case name).
        /// </summary>
        public bool isRegistered { get; set; }

        /// <summary>
        /// The office's user-defined field values by upper-cased field key.
        /// </summary>
        public IDictionary<string, object> UserDefinedFields { get; set; }
    }
}
