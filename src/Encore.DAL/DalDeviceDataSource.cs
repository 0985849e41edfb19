namespace Encore.DAL
{
    /// <summary>
    /// The data-source codes stored with device data.
    /// </summary>
    public enum DalDeviceDataSource
    {
        DreamStation,
        DreamStation2,
        E30,
        E30_CCM,
        E30_PASSIVE,
        E30_2,
        E30_CCM_2,
        E30_PASSIVE2,
        E30_3,
        E30_4,
        E20,
        E20_PASSIVE,
        E30_GATEWAY,
        E30_PASSIVE_RAI,
        E20_PASSIVE_RAI,
        NONE,
        DS2,
        E30_5,
        TEST_DREAM_STATION_MANUAL_ENTRY,
        TEST_DREAM_STATION2_MANUAL_ENTRY,
        TEST_E30_MANUAL_ENTRY,
        TEST_E20_MANUAL_ENTRY,
        TEST_SLEEPSTYLE_MANUAL_ENTRY,
        TEST_DS2_MANUAL_ENTRY,
        SYSTEM_ONE_60_SERIES,
        ALICE_500,
        TEST_SYSTEM_ONE_60_SERIES_MANUAL_ENTRY,
        TEST_ALICE_MANUAL_ENTRY,
        SYSTEM_ONE_ASV4,
        SIMPLUS,
        SYSTEM_ONE_ASV30,
        TEST_SYSTEM_ONE_ASV4_MANUAL_ENTRY,
        TEST_SIMPLUS_MANUAL_ENTRY,
        TEST_SYSTEM_ONE_ASV30_MANUAL_ENTRY,
        INVACARE_SOLO,
        INVACARE_SOLO_RAI
    }
}
