/*
 * Holds authorization search items with a record count. The constructor stores both as given, so
 * RecordCount need not equal Items.Count.
 */
using System.Collections.Generic;

namespace Encore.DataContainers.BusinessUnits
{
    public class AuthorizationSearchResult
    {
        public AuthorizationSearchResult(IList<AuthorizationSearchResultItem> items, int recordCount)
        {
            Items = items;
            RecordCount = recordCount;
        }

        public IList<AuthorizationSearchResultItem> Items { get; set; }

        public int RecordCount { get; set; }
    }
}
