namespace Encore.DataContainers
{
    public class ContactMethodData
    {
        public ContactMethodData(ContactMethodTypes type, string value)
        {
            Type = type;
            Value = value;
        }

        public ContactMethodTypes Type { get; set; }

        public string Value { get; set; }
    }
}
