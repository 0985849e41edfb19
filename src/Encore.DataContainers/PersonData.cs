/*
 * Holds a person's basic record: their ids, company and office, gender and marital status, contact
 * information, name, title, and their birth, creation and update dates. It also holds the
 * registered and deleted flags. Nothing is created by a constructor, so ContactInfo stays null
 * until a caller sets it. The dates are not nullable, so an unset date is DateTime.MinValue.
 */
using System;

namespace Encore.DataContainers
{
    public class PersonData
    {
        public int Id { get; set; }

        public Guid GUID { get; set; }

        public int CompanyId { get; set; }

        public int OfficeId { get; set; }

        public GenderType Gender { get; set; }

        /// <summary>
        /// Uses MaritalStatusType, like PatientDemographics, not the MaritalStatus enum.
        /// </summary>
        public MaritalStatusType MaritalStatus { get; set; }

        /// <summary>
        /// Null until assigned; no constructor here creates it.
        /// </summary>
        public ContactInformationData ContactInfo { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public DateTime DateOfBirth { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateUpdated { get; set; }

        public bool Registered { get; set; }

        public bool Deleted { get; set; }
    }
}
