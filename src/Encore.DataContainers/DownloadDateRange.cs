using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// The first and last session time of one download.
    /// </summary>
    public class DownloadDateRange
    {
        public int InteractionID { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
