/*
 * A time zone with an id, a name, a description and its hours from UTC. The two-argument
 * constructor sets only Id and TimeZoneOffset, so Name and TimeZoneDescription stay null.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public class EncoreTimeZone
    {
        public EncoreTimeZone()
        {
        }

        public EncoreTimeZone(int id, double offset)
        {
            Id = id;
            TimeZoneOffset = offset;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Hours from UTC.
        /// </summary>
        public double TimeZoneOffset { get; set; }

        public string TimeZoneDescription { get; set; }
    }
}
