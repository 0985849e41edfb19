namespace Encore.DAL.Serialization
{
    /// <summary>
    /// Outcome of an EncoreTypeSerializer call. Success is another name for ConversionSuccess.
    /// </summary>
    public enum EncoreSerializationStatus
    {
        ConversionSuccess = 0,
        Success = ConversionSuccess,
        ConversionFailure = 1,
        NotSupported = 2
    }
}
