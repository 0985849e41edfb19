/*
 * Countries numbered from 1; zero, the default, has no name.
 */
namespace Encore.DataContainers
{
    public enum Country
    {
        UnitedStates = 1,
        Canada = 2,
        UnitedKingdom = 3,
        Germany = 4,
        France = 5,
        Australia = 6,
        Japan = 7
    }
}
