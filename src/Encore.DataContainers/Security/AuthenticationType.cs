/*
 * Sign-in kinds with no 0 member; EncoreIdentity's property of the same name returns a string
 * instead.
 */
namespace Encore.DataContainers.Security
{
    public enum AuthenticationType
    {
        Basic = 1,
        Windows = 2
    }
}
