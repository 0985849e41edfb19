namespace Encore.DataContainers
{
    public class InsurancePlan
    {
        public InsurancePlan()
        {
        }

        public InsurancePlan(string providerName)
        {
            ProviderName = providerName;
        }

        public string ProviderName { get; set; }

        public string Name { get; set; }

        public int ProviderId { get; set; }
    }
}
