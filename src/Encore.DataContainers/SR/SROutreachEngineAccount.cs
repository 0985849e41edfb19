/*
 * An outreach engine account: a numeric id, an identifier string and a display name.
 */
namespace Encore.DataContainers.SR
{
    public class SROutreachEngineAccount
    {
        public int OutreachEngineAccountID { get; set; }

        public string AccountIdentifier { get; set; }

        public string AccountName { get; set; }
    }
}
