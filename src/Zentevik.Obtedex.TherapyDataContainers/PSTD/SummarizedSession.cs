namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// The summary of one therapy session.
    /// </summary>
    public class SummarizedSession
    {
        public SummarizedSession()
        {
            Information = new SessionInfo();
        }

        public SessionInfo Information { get; set; }

        public bool Suspect { get; set; }
    }
}
