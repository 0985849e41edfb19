namespace Zentevik.Obtedex.TherapyDataContainers.Base
{
    /// <summary>
    /// The kind and format of a stored therapy data blob (columns SerializedType, SerializedTypeID).
    /// </summary>
    public enum StoredTherapyDataTypes
    {
        Unknown = 0,
        PatientTherapyDeviceDataBMV10 = 10,
        PatientTherapyDeviceDataPeriod = 20,
        PeriodicChannel = 21,
        CompressedChannel = 22,
        ChannelSetList = 23,
        SessionsSummarizedV4 = 30,
        DaysSummarizedV4 = 31,
        HealthStatsV3 = 40
    }
}
