namespace Compression
{
    /// <summary>
    /// How a stored payload is compressed, stored as its number (CompressionTypeID).
    /// </summary>
    public enum CompressionTypes
    {
        Unknown = 0,
        DeflateCompressed = 2
    }
}
