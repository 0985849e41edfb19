namespace Encore.DataContainers
{
    /// <summary>
    /// Which offices an office list shows; the number is the procedures' @OfficeStateFilter code, so names for the same code share it.
    /// </summary>
    public enum OfficeStateFilter
    {
        All = 0,
        Active = 1,
        Inactive = 2,
        OnlyForwardedClinic = Active,
        OnlyMobileClinic = Inactive
    }
}
