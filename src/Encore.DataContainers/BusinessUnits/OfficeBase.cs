/*
 * Minimal office fields: id, name, type and the ToBeRegistered flag.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeBase
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public OfficeTypes Type { get; set; }

        public bool ToBeRegistered { get; set; }
    }
}
