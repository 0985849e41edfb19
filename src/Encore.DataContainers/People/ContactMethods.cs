using System.Collections.ObjectModel;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A person's contact methods.
    /// </summary>
    public class ContactMethods : Collection<ContactMethodData>
    {
    }
}
