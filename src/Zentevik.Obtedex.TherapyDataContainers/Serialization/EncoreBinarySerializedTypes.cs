using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Zentevik.Obtedex.TherapyDataContainers.Serialization
{
    /// <summary>
    /// Formats of EncoreBinarySerializer. HealthStatsV3 has the StoredTherapyDataTypes code, as EncoreTypeSerializer reads health stats too.
    /// </summary>
    public enum EncoreBinarySerializedTypes
    {
        Unknown = 0,
        SerializedSessionSummarizationV5 = 105,
        SerializedDaySummarizationV8 = 108,
        HealthStatsV3 = StoredTherapyDataTypes.HealthStatsV3
    }
}
