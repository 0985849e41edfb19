/*
 * Gives the id and creation time of one interaction found by a search.
 */
using System;

namespace Encore.DataContainers
{
    public class InteractionsSearchResult
    {
        public int InteractionID { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
