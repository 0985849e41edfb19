namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of a patient interaction (column InteractionTypeID).
    /// </summary>
    public enum InteractionTypes
    {
        PTD = 1,
        FOSQ = 3,
        PhoneInCompliance = 12,
        ESS = 40,
        FUF = 41,
        ShortFOSQ = 42
    }
}
