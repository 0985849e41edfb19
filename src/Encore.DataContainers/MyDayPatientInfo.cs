/*
 * Holds one patient listed in MyDay: their name, phone, setup date, whether they have a photo, and
 * the category and type of MyDay items they have. The patient is identified three ways: the
 * numeric id, the PatientUUID string and the PatientGuid.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A patient with MyDay items.
    /// </summary>
    public class MyDayPatientInfo
    {
        public int PatientID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string PatientUUID { get; set; }

        public string HomePhone { get; set; }

        public Guid PatientGuid { get; set; }

        public DateTime SetupDate { get; set; }

        /// <summary>
        /// The category and the item type are separate values, each set on its own.
        /// </summary>
        public MyDayNavItemCategory AvailableItemsCategory { get; set; }

        public MyDayNavItemType AvailableItems { get; set; }

        public bool HasPhoto { get; set; }
    }
}
