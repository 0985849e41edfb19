/*
 * User status filter codes 0–2; All exists for filtering.
 */
namespace Encore.DataContainers.People
{
    public enum UserStatus
    {
        All = 0,
        Active = 1,
        Inactive = 2
    }
}
