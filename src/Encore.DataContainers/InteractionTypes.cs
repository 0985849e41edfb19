/*
 * Lists the kinds of patient interaction by their stored number. The members are not in numeric
 * order. No member has the value 0, so a default InteractionTypes matches no named kind.
 */
namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of a patient interaction (column InteractionTypeID).
    /// </summary>
    public enum InteractionTypes
    {
        PTD = 1,
        PatientDataDownload = 2,
        Prescription = 4,
        Contact = 5,
        TechData = 6,
        ResyncData = 7,
        EdiData = 8,
        HumidifierPrescription = 9,
        MaskPrescription = 10,
        AccessoryPrescription = 11,
        ComplianceVICType = 13,
        ComplianceVIC90Type = 14,
        PatientActive = 15,
        PatientInactive = 16,
        TherapyUploadData = 17,
        PerformanceCheck = 18,
        PerformanceCheckDownload = 19,
        UserScanSleepTherapyData = 20,
        BarcodeScannerData = 21,
        MyDeviceData = 22,
        MyTherapyData = 23,
        WirelessData = 24,
        HL7Order = 25,
        CustomQuestionnaire = 26,
        DeviceMessage = 27,
        DeviceMessageCleared = 28,
        /// <summary>
        /// FOSQ (3) and PhoneInCompliance (12) sit at the end of the list, but their numbers fall
        /// inside the earlier run. No member uses 29 through 39.
        /// </summary>
        FOSQ = 3,
        PhoneInCompliance = 12,
        ESS = 40,
        FUF = 41,
        ShortFOSQ = 42
    }
}
