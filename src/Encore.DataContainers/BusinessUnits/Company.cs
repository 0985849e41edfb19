using System;
using System.Collections.Generic;

namespace Encore.DataContainers.BusinessUnits
{
    public class Company
    {
        public Company()
        {
            Offices = new List<Office>();
        }

        public int Id { get; set; }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public CompanyTypes Type { get; set; }

        public string SoldToCompanyId { get; set; }

        public string ShipToCompanyId { get; set; }

        public string Csr { get; set; }

        public IList<Office> Offices { get; set; }
    }
}
