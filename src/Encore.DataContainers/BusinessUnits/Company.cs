namespace Encore.DataContainers.BusinessUnits
{
    public class Company
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
