namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A stored setting of a prescription: its settings definition and value.
    /// </summary>
    public class DeviceSetting
    {
        public DeviceSetting(int definitionID, object value)
        {
            DefinitionID = definitionID;
            Value = value;
        }

        public int DefinitionID { get; set; }

        public object Value { get; set; }
    }
}
