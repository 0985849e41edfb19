using Encore.DataContainers;

namespace Zentevik.Obtedex.TherapyDataContainers.PTD
{
    /// <summary>
    /// One therapy session of a download.
    /// </summary>
    public class TherapySession
    {
        public uint SessionID { get; set; }

        public TherapyModes TherapyMode { get; set; }
    }
}
