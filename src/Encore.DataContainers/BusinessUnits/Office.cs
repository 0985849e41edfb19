namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// An office of a company.
    /// </summary>
    public class Office
    {
        public Office()
        {
            ParentCompany = new Company();
        }

        public Company ParentCompany { get; private set; }
    }
}
