/*
 * Office summary with its user count and therapy recalculation progress, both held as strings
 * rather than numbers.
 */
namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeBrief
    {
        public int OfficeId { get; set; }

        public string OfficeName { get; set; }

        public string QuantityOfficeUsers { get; set; }

        public bool InTherapyDataRecalculationQueue { get; set; }

        public string TherapyRecalculationPercentageCompleted { get; set; }
    }
}
