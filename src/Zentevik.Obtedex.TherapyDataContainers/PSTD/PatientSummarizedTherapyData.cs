using Zentevik.Obtedex.TherapyDataContainers.PSTD.V4;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// A patient's summarized therapy data in its current version.
    /// </summary>
    public class PatientSummarizedTherapyData : PatientSummarizedTherapyDataV4
    {

    }
}
