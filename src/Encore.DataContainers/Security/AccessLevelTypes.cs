/*
 * Level carried by AccessLevelCarrier and ExternalAuthorization, with values fixed at 0 to 2.
 */
namespace Encore.DataContainers.Security
{
    public enum AccessLevelTypes
    {
        None = 0,
        Business = 1,
        Clinical = 2
    }
}
