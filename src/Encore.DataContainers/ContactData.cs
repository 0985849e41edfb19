namespace Encore.DataContainers
{
    /// <summary>
    /// A contact with a patient: its type, reason and notes.
    /// </summary>
    public class ContactData : InteractionData
    {
        public ContactData()
        {
            InteractionType = InteractionTypes.Contact;
            Type = new ContactType();
            Reason = new ContactReason();
        }

        public int ContactID { get; set; }

        public ContactType Type { get; set; }

        public ContactReason Reason { get; set; }

        public string Notes { get; set; }
    }
}
