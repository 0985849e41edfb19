namespace Encore.DataContainers.BusinessUnits
{
    public class EncoreTimeZone
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
