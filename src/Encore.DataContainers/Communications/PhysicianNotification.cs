namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A notification about a patient for the patient's physician.
    /// </summary>
    public class PhysicianNotification : Notification
    {
        public int PatientId { get; set; }
    }
}
