/*
 * Marital status codes. Here 4 is Separated and 5 is Widow, unlike MaritalStatus.
 */
namespace Encore.DataContainers
{
    public enum MaritalStatusType
    {
        NotAvailable = 0,
        Single = 1,
        Married = 2,
        Divorced = 3,
        Separated = 4,
        Widow = 5
    }
}
