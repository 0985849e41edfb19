/*
 * Links a physician's name, title and Upin to the physician's GUID, numeric id and external id.
 */
using System;

namespace Encore.EDI.DataContainers.EDIClient
{
    public class PhysicianMapping
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Guid PhysicianGUID { get; set; }

        public string Title { get; set; }

        public string Upin { get; set; }

        public int PhysicianID { get; set; }

        public string ExternalID { get; set; }
    }
}
