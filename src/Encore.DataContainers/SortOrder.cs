/*
 * Direction of a sort; Ascending is the default value zero.
 */
namespace Encore.DataContainers
{
    public enum SortOrder
    {
        Ascending,
        Descending
    }
}
