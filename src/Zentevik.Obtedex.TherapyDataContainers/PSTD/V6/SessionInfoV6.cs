using Encore.DataContainers;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V6
{
    /// <summary>
    /// Session information with the therapy mode the session ran in.
    /// </summary>
    public class SessionInfoV6 : SessionInfo
    {
        public TherapyModes TherapyMode { get; set; }
    }
}
