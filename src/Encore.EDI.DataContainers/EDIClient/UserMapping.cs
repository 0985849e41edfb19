/*
 * Links a user's name and title to the user's GUID, numeric id, external id and office GUID.
 */
using System;

namespace Encore.EDI.DataContainers.EDIClient
{
    public class UserMapping
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public Guid UserGUID { get; set; }

        public Guid OfficeGUID { get; set; }

        public int UserID { get; set; }

        public string ExternalID { get; set; }
    }
}
