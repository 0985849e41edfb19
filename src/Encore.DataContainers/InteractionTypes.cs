namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of a patient interaction (column InteractionTypeID).
    /// </summary>
    public enum InteractionTypes
    {
        FOSQ = 3,
        PhoneInCompliance = 12,
        ESS = 40,
        FUF = 41,
        ShortFOSQ = 42
    }
}
