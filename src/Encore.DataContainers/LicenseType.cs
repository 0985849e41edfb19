/*
 * Names the kinds of agreement a license can be, numbered 1 to 3.
 */
namespace Encore.DataContainers
{
    public enum LicenseType
    {
        ServiceAgreement = 1,
        BusinessAgreement = 2,
        ResupplyAgreement = 3
    }
}
