namespace Zentevik.Obtedex.TherapyDataContainers.Serialization
{
    /// <summary>
    /// A summarization object serialized by EncoreBinarySerializer, with its format.
    /// </summary>
    public class ImEncoreBinarySerialized
    {
        public EncoreBinarySerializedTypes VersionedType { get; set; }

        public byte[] SerializedData { get; set; }
    }
}
