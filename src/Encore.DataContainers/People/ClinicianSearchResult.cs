/*
 * Holds one clinician match: the user id and name, the office, and whether the clinician is
 * registered or inactive.
 */
namespace Encore.DataContainers.People
{
    public class ClinicianSearchResult
    {
        public int ID { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string OfficeName { get; set; }

        public bool IsRegistered { get; set; }

        /// <summary>
        /// Marks the clinician inactive; it is separate from IsRegistered.
        /// </summary>
        public bool InActive { get; set; }
    }
}
