namespace Encore.EDI.DataContainers.Types.Interaction
{
    public enum ValueFormatTypes
    {
    }
}
