using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// Days, downloads (interaction ids) and sessions found suspect.
    /// </summary>
    public class SuspectTherapyData
    {
        public IList<DateTime> SuspectDays { get; set; }

        public IList<int> SuspectDownloads { get; set; }

        public IList<SessionInfo> SuspectSessions { get; set; }
    }
}
