/*
 * Column used to sort modem notifications; DateCreated is 0, the default.
 */
namespace Encore.DataContainers.Communications
{
    public enum ModemNotificationsSortColumn
    {
        DateCreated,
        EncoreID
    }
}
