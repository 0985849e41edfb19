using System;
using System.Collections.Generic;
using Encore.DataContainers.BusinessUnits;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A patient: the person and the DME office that serves them.
    /// </summary>
    public class Patient
    {
        public Patient()
            : this(new Person())
        {
        }

        /// <summary>
        /// A patient for the person, with empty physicians, clinician, sleep lab, office, policies and photo.
        /// </summary>
        public Patient(Person person)
        {
            AssociatedPerson = person;
            DmeOffice = new Office(OfficeTypes.DMEOFFICE);
            Pcp = new Physician(new Person());
            SleepDoc = new Physician(new Person());
            SleepLab = new Office(OfficeTypes.SleepLab);
            PrimaryClinician = new ClinicalUser(new Person());
            FirstPolicy = new InsurancePolicy();
            SecondPolicy = new InsurancePolicy();
            Photo = new byte[0];
            UserDefinedFields = new Dictionary<string, object>();
        }

        public Person AssociatedPerson { get; private set; }

        public Office DmeOffice { get; set; }

        public DateTime? SetupDate { get; set; }

        /// <summary>
        /// The GUID of the patient's person.
        /// </summary>
        public Guid GUID
        {
            get { return AssociatedPerson.GUID; }
            set { AssociatedPerson.GUID = value; }
        }

        /// <summary>
        /// The id of the patient's person.
        /// </summary>
        public int PatientID
        {
            get { return AssociatedPerson.Id; }
            set { AssociatedPerson.Id = value; }
        }

        public Physician Pcp { get; set; }

        public Physician SleepDoc { get; set; }

        public Office SleepLab { get; set; }

        public ClinicalUser PrimaryClinician { get; set; }

        public InsurancePolicy FirstPolicy { get; set; }

        public InsurancePolicy SecondPolicy { get; set; }

        public byte[] Photo { get; set; }

        public bool HasPhoto { get; set; }

        public bool Active { get; set; }

        public string BestTimeToContact { get; set; }

        public DateTime? BirthDate { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// The company's own id of the patient (column PatientUUID).
        /// </summary>
        public string CompanyPatientId { get; set; }

        public string PatientGovIssuedId { get; set; }

        public GenderType Gender { get; set; }

        public MaritalStatusType MaritalStatus { get; set; }

        public PreferredContactMethods PreferredContactMethod { get; set; }

        public int StartOfDayHour { get; set; }

        /// <summary>
        /// The low saturation threshold, if one is set.
        /// </summary>
        public int? LsValue { get; set; }

        public bool PCMLink { get; set; }

        public bool NoAutomatedCalls { get; set; }

        public IDictionary<string, object> UserDefinedFields { get; set; }
    }
}
