/*
 * Gender, with NotAvailable = 0 as the unset default.
 */
namespace Encore.DataContainers
{
    public enum GenderType
    {
        NotAvailable = 0,
        Male = 1,
        Female = 2
    }
}
