using System.Collections.Generic;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A person's or office's contact methods, at most one value per kind.
    /// </summary>
    public class ContactMethods : List<ContactMethodData>
    {
        /// <summary>
        /// Adds the method, replacing a value already held for its kind.
        /// </summary>
        public new void Add(ContactMethodData method)
        {
            RemoveAll(m => m.Type == method.Type);
            base.Add(method);
        }

        /// <summary>
        /// The value held for the kind, or null.
        /// </summary>
        public string GetValue(ContactMethodTypes type)
        {
            ContactMethodData method = Find(m => m.Type == type);
            return method == null ? null : method.Value;
        }

        /// <summary>
        /// The method held for the kind, or null.
        /// </summary>
        public ContactMethodData Get(ContactMethodTypes type)
        {
            return Find(m => m.Type == type);
        }
    }
}
