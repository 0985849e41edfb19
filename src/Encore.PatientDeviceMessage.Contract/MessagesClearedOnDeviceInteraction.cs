using Encore.DataContainers;

namespace Encore.PatientDeviceMessage.Contract
{
    /// <summary>
    /// The messages on a patient's device were cleared.
    /// </summary>
    public class MessagesClearedOnDeviceInteraction : InteractionData
    {
        public MessagesClearedOnDeviceInteraction()
        {
            InteractionType = InteractionTypes.DeviceMessageCleared;
        }
    }
}
