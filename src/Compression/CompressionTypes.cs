namespace Compression
{
    /// <summary>
    /// How a stored blob is compressed (column CompressionTypeID). SuspectData marks a day stored without data.
    /// </summary>
    public enum CompressionTypes
    {
        Unknown = 0,
        NoCompression = 1,
        DeflateCompressed = 2,
        GZip = 3,
        Raw = 4,
        SuspectData = 5,
        Invalid = 6
    }
}
