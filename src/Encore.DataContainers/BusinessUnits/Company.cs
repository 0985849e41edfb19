/*
 * Holds a company's identity, type, account identifiers, address, contact methods, offices and
 * agreement flags. The parameterless constructor sets Offices, Address and ContactMethods to empty
 * objects, so a new Company never starts with any of them null.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.Communications;

namespace Encore.DataContainers.BusinessUnits
{
    public class Company
    {
        public Company()
        {
            Offices = new List<Office>();
            Address = new Address();
            ContactMethods = new ContactMethods();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the collections exist before name and
        /// type are set.
        /// </summary>
        public Company(string name, CompanyTypes type)
            : this()
        {
            Name = name;
            Type = type;
        }

        public int Id { get; set; }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public CompanyTypes Type { get; set; }

        public string SoldToCompanyId { get; set; }

        public string ShipToCompanyId { get; set; }

        public string Csr { get; set; }

        public IList<Office> Offices { get; set; }

        public Address Address { get; set; }

        public ContactMethods ContactMethods { get; set; }

        public bool IsDeleted { get; set; }

        public bool AccountWizardCompleted { get; set; }

        public bool BusinessAgreementCompleted { get; set; }

        public bool ServiceAgreementCompleted { get; set; }

        public bool ReSupplyAgreementCompleted { get; set; }

        public Country ShippedToCountry { get; set; }
    }
}
