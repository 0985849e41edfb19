/*
 * Regional instances numbered from 1; zero, the default, has no name.
 */
namespace Encore.DataContainers
{
    public enum EncoreInstance
    {
        UnitedStates = 1,
        Europe = 2,
        AsiaPacific = 3
    }
}
