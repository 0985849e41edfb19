using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapyDataContainers.Serialization
{
    /// <summary>
    /// A serialized object with the type and version it was written in.
    /// </summary>
    public class ImEncoreVersioned
    {
        public int Version { get; set; }

        public StoredTherapyDataTypes VersionedType { get; set; }

        public byte[] SerializedData { get; set; }
    }
}
