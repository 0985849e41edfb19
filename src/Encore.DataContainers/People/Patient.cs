using System;
using Encore.DataContainers.BusinessUnits;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A patient: the person and the DME office that serves them.
    /// </summary>
    public class Patient
    {
        public Patient()
        {
            AssociatedPerson = new Person();
            DmeOffice = new Office();
        }

        public Person AssociatedPerson { get; private set; }

        public Office DmeOffice { get; private set; }

        public DateTime? SetupDate { get; set; }

        /// <summary>
        /// The id of the patient's person.
        /// </summary>
        public int PatientID
        {
            get { return AssociatedPerson.Id; }
            set { AssociatedPerson.Id = value; }
        }
    }
}
