namespace Encore.DataContainers.PatientRecalculation
{
    /// <summary>
    /// What a recalculation queue item recalculates (column RecalculationTypeID).
    /// </summary>
    public enum RecalculationTypes
    {
        All = 1,
        Compliance = 2,
        SummarizedData = 3
    }
}
