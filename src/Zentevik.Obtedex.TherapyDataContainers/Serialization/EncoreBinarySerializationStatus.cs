/*
 * Outcome of each EncoreBinarySerializer call: done, a type it does not handle, or data it could
 * not write or read.
 */
namespace Zentevik.Obtedex.TherapyDataContainers.Serialization
{
    public enum EncoreBinarySerializationStatus
    {
        Success = 0,
        UnsupportedType = 1,
        Failure = 2
    }
}
