using System;
using Encore.DataContainers.BusinessUnits;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A person: patient, user or physician.
    /// </summary>
    public class Person
    {
        public Person()
        {
            ContactMethods = new ContactMethods();
            PersonsOffice = new Office();
        }

        public int Id { get; set; }

        public Guid GUID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public ContactMethods ContactMethods { get; private set; }

        public Office PersonsOffice { get; private set; }
    }
}
