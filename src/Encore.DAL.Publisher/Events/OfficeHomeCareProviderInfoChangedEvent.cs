using System;

namespace Encore.DAL.Publisher.Events
{
    /// <summary>
    /// Published when an office's home-care provider information (its PCM logo) has changed.
    /// </summary>
    public class OfficeHomeCareProviderInfoChangedEvent
    {
        public OfficeHomeCareProviderInfoChangedEvent(Guid companyGuid, Guid officeGuid)
        {
            CompanyGuid = companyGuid;
            OfficeGuid = officeGuid;
        }

        public Guid CompanyGuid { get; private set; }

        public Guid OfficeGuid { get; private set; }
    }
}
