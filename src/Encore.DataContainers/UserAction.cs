namespace Encore.DataContainers
{
    /// <summary>
    /// The audited function, stored as its number (FunctionID).
    /// </summary>
    public enum UserAction : short
    {
    }
}
