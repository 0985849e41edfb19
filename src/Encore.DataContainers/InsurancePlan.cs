/*
 * Describes an insurance plan and its provider, with contact details, mask replacement terms, an
 * external id and open-ended user-defined fields.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.Communications;

namespace Encore.DataContainers
{
    public class InsurancePlan
    {
        public InsurancePlan()
        {
            // Creates the address, contact methods and field dictionary up front, so a new plan
            // has none of them null, though the setters can still replace them with null.
            Address = new Address();
            ContactMethods = new ContactMethods();
            UserDefinedFields = new Dictionary<string, object>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the collections are created as well.
        /// </summary>
        public InsurancePlan(string providerName)
            : this()
        {
            ProviderName = providerName;
        }

        public string ProviderName { get; set; }

        public string Name { get; set; }

        public int ProviderId { get; set; }

        public Guid InsurancePlanGuid { get; set; }

        public int MaskReplacementMonths { get; set; }

        public string MaskReplacementRate { get; set; }

        public string ContactName { get; set; }

        public Address Address { get; set; }

        public ContactMethods ContactMethods { get; set; }

        public string ExternalId { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public int? SortOrder { get; set; }

        public IDictionary<string, object> UserDefinedFields { get; set; }
    }
}
