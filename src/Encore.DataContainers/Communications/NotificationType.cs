/*
 * Kinds of notification, numbered 1 to 44 with no gaps. Since 0 names no member, a default value
 * is not a defined type.
 */
namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The kind of a notification (column NotificationTypeID).
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Values are stored as their numbers, so existing members must keep those numbers, and new
        /// kinds go after 44.
        /// </summary>
        Compliance = 1,
        Message = 2,
        ContactPatientReminder = 3,
        CPAPHourlyKeep = 4,
        CPAPRiskLevelKeep = 5,
        ResyncRequest = 6,
        UnacceptableSetting = 7,
        /// <summary>
        /// Each ForCompliant member (8, 24, 26, 44) directly follows its plain counterpart (7, 23,
        /// 25, 43) as a separate value, not as a flag to combine with it.
        /// </summary>
        UnacceptableSettingForCompliant = 8,
        CPAPAvailable = 9,
        RemindPatient = 10,
        ConfirmMobilePhoneNumber = 11,
        ConfirmHomePhoneNumber = 12,
        ConfirmWorkPhoneNumber = 13,
        ConfirmEmailAddress = 14,
        NoMyDayAlert = 15,
        ChangeMode = 16,
        ChangeRampTime = 17,
        AvaliableUpgrade = 18,
        TherapyDailySummary = 19,
        TherapyWeeklySummary = 20,
        MonthlyCompliance = 21,
        MonthlyUsage = 22,
        DeviceUsage = 23,
        DeviceUsageForCompliant = 24,
        LackOfUse = 25,
        LackOfUseForCompliant = 26,
        ApneaAlert = 27,
        EquipmentAlert = 28,
        FirstUse = 29,
        PatientHistory = 30,
        PatientAlert = 31,
        NoCommunications = 32,
        ClinicalOverride = 33,
        /// <summary>
        /// The PT-prefixed members run without a break from 34 to 42.
        /// </summary>
        PTChangePasswordRequest = 34,
        PTQuestionnaireAlert = 35,
        PTMissingDataAlert = 36,
        PTMobilePhoneNotRegisteredAlert = 37,
        PTMobilePhoneOnDNCAlert = 38,
        PTNoValidEmailsLeftAlert = 39,
        PTNonResponsiveAlert = 40,
        PTDelinquentAlert = 41,
        PTScheduledCall = 42,
        PatientNotAlerted = 43,
        PatientNotAlertedForCompliant = 44
    }
}
