namespace Encore.DataContainers.People
{
    public enum ContactMethodTypes
    {
        HomePhone
    }
}
