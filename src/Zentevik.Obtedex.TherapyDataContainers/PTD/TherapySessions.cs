namespace Zentevik.Obtedex.TherapyDataContainers.PTD
{
    /// <summary>
    /// The therapy sessions of a download (no members are used here).
    /// </summary>
    public class TherapySessions
    {
    }
}
