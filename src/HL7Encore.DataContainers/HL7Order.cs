using Encore.DataContainers;

namespace HL7Encore.DataContainers
{
    /// <summary>
    /// An order received for a patient by HL7.
    /// </summary>
    public class HL7Order : InteractionData
    {
        public HL7Order()
        {
            InteractionType = InteractionTypes.HL7Order;
        }
    }
}
