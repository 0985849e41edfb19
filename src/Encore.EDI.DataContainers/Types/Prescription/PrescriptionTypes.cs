namespace Encore.EDI.DataContainers.Types.Prescription
{
    public enum PrescriptionTypes
    {
    }
}
