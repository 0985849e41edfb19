/*
 * A minimal physician row: Guid EAGuid, names, title and Deleted flag, without the serialization
 * version that PhysicianListItem2 adds.
 */
using System;

namespace Encore.EDI.DataContainers.Types.People
{
    public class PhysicianListItem
    {
        public Guid EAGuid { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public bool Deleted { get; set; }
    }
}
