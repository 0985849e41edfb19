using System.ComponentModel;

namespace Encore.DataContainers
{
    /// <summary>
    /// The therapy a unit mode delivers.
    /// </summary>
    public enum TherapyModes
    {
        Unknown,
        CPAP,
        [Description("Auto CPAP")]
        AutoCPAP,
        [Description("Bi-Level")]
        BiLevel
    }
}
