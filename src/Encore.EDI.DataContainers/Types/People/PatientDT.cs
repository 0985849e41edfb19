namespace Encore.EDI.DataContainers.Types.People
{
    /// <summary>
    /// A patient as exchanged through EDI.
    /// </summary>
    public class PatientDT
    {
        public string FaclityPatientID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }
    }
}
