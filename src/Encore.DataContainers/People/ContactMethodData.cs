namespace Encore.DataContainers.People
{
    /// <summary>
    /// One way to reach a person.
    /// </summary>
    public class ContactMethodData
    {
        public ContactMethodData(ContactMethodTypes type, string value)
        {
            Type = type;
            Value = value;
        }

        public ContactMethodTypes Type { get; private set; }

        public string Value { get; private set; }
    }
}
