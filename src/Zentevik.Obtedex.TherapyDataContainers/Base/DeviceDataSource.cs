namespace Zentevik.Obtedex.TherapyDataContainers.Base
{
    /// <summary>
    /// The reader or format a download came from.
    /// </summary>
    public enum DeviceDataSource
    {
        Unknown = 0,
        RDAS5_4,
        DreamStation,
        SystemOne600,
        System1_634,
        System1_63E,
        System1_655,
        System1_75X,
        System1_757,
        System1_950,
        System1_GoldSeal,
        RDAS5_7M,
        System1_680_A01,
        System1_760X,
        System1_953,
        SystemOne500,
        SystemOne500EV,
        HYCiAPI,
        QueueProcessor,
        MasterFormat,
        GIADeviceFactory,
        NeptuneFactory,
        HypnosFactory,
        NeptuneFactoryNoPart2,
        PGlideFactory,
        SSG,
        LogicaCS1200,
        LogicaBLM,
        Serendipity2D,
        AvoxO2Concentrator,
        IntellOXAir,
        ItreliaConcentrator,
        AirColleague,
        SJMDevice,
        TransOxy,
        SPO2_Nonin,
        SPO2_Zeno,
        LifeStats_RM,
        EDI_SWLog,
        TransOxyMainlineV1_2,
        EncoreSky,
        SPO2_Nonin8963
    }
}
