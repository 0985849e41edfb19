using Encore.DataContainers;

namespace Encore.PatientDeviceMessage.Contract
{
    /// <summary>
    /// A message sent to a patient's device.
    /// </summary>
    public class MessageInteraction : InteractionData
    {
        public MessageInteraction()
        {
            InteractionType = InteractionTypes.DeviceMessage;
        }
    }
}
