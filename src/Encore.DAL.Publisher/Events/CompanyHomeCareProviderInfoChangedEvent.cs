using System;

namespace Encore.DAL.Publisher.Events
{
    /// <summary>
    /// Published when a company's home-care provider information (its PCM logo) has changed.
    /// </summary>
    public class CompanyHomeCareProviderInfoChangedEvent
    {
        public CompanyHomeCareProviderInfoChangedEvent(Guid companyGuid)
        {
            CompanyGuid = companyGuid;
        }

        public Guid CompanyGuid { get; private set; }
    }
}
