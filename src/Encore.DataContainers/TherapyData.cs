using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One download of therapy data available for a patient.
    /// </summary>
    public class TherapyData
    {
        public int InteractionID { get; set; }

        public DateTime InteractionDate { get; set; }

        public int DownloadSourceID { get; set; }

        public DateTime FirstSessionTime { get; set; }

        public DateTime LastSessionTime { get; set; }

        public string UnitModel { get; set; }

        public string UnitModeDescription { get; set; }

        public bool Suspect { get; set; }
    }
}
