/*
 * Holds a patient group's id, name and whether it is active.
 */
namespace Encore.DataContainers.People
{
    public class PatientGroup
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }
    }
}
