namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// The grids whose views can be configured (table dbo.NLMSupportedGrid).
    /// </summary>
    public enum NLMSupportedGrids
    {
        PatientSearch = 1,
        MyDay = 2,
        CrossPatient = 3
    }
}
