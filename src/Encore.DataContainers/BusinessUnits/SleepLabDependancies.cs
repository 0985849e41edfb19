namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// What still refers to a sleep lab (office) of a company: authorizations, users and external patients.
    /// </summary>
    public class SleepLabDependancies
    {
        public int ID { get; set; }

        public int ParentCompanyID { get; set; }

        public int AuthorizationsCount { get; set; }

        public int UsersCount { get; set; }

        public int ExternalPatientsCount { get; set; }
    }
}
