namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V4
{
    /// <summary>
    /// A summarized session in the current format.
    /// </summary>
    public class SummarizedSessionV4 : SummarizedSession
    {
    }
}
