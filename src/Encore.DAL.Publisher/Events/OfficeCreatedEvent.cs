using System;

namespace Encore.DAL.Publisher.Events
{
    /// <summary>
    /// Published when a company's office has been created.
    /// </summary>
    public class OfficeCreatedEvent
    {
        public OfficeCreatedEvent(Guid companyGuid, Guid officeGuid)
        {
            CompanyGuid = companyGuid;
            OfficeGuid = officeGuid;
        }

        public Guid CompanyGuid { get; private set; }

        public Guid OfficeGuid { get; private set; }
    }
}
