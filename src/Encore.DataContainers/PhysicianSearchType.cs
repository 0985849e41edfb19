/*
 * Fields a physician search can match on; unnumbered, so FirstName is 0 and City is 4.
 */
namespace Encore.DataContainers
{
    public enum PhysicianSearchType
    {
        FirstName,
        LastName,
        UPIN,
        PostalCode,
        City
    }
}
