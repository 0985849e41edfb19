namespace Encore.DataContainers.Security
{
    /// <summary>
    /// An item with the access level the user has to it.
    /// </summary>
    public class AccessLevelCarrier<T>
    {
        public AccessLevelCarrier(T item, AccessLevelTypes accessLevel)
        {
            Item = item;
            AccessLevel = accessLevel;
        }

        public T Item { get; private set; }

        public AccessLevelTypes AccessLevel { get; private set; }
    }
}
