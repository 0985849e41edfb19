namespace Encore.DataContainers
{
    public class ContactMethodData
    {
        public ContactMethodData(ContactMethodTypes type, string value)
        {
            Type = type;
            Value = value;
            IsNew = true;
            IsDirty = true;
        }

        public ContactMethodTypes Type { get; set; }

        string value;

        public string Value
        {
            get { return value; }
            set
            {
                if (!Equals(this.value, value))
                {
                    this.value = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Whether the value has not been stored yet.
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// Whether the value has changed since it was loaded or stored.
        /// </summary>
        public bool IsDirty { get; private set; }

        /// <summary>
        /// Marks the value as loaded from the database: neither new nor changed.
        /// </summary>
        public void MarkOld()
        {
            IsNew = false;
            IsDirty = false;
        }
    }
}
