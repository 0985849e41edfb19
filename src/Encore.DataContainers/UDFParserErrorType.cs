namespace Encore.DataContainers
{
    /// <summary>
    /// A fault the UDF parser found in a packet (column UDFPacketFailureReasonID).
    /// </summary>
    public enum UDFParserErrorType
    {
        Unknown = 0
    }
}
