namespace Encore.DataContainers
{
    /// <summary>
    /// Kinds of contact method. Names that mean the same kind share one value, so a value stored under one
    /// name is found under the others.
    /// </summary>
    public enum ContactMethodTypes
    {
        Home = 1,
        HomePhone = Home,
        Work = 2,
        WorkPhone = Work,
        Phone = Work,
        FAX = 3,
        Fax = FAX,
        FaxNumber = FAX,
        Cell = 4,
        Mobile = Cell,
        Email = 5,
        EmailAddress = Email,
        Website = 6,
        URL = Website,
        Alternate = 7,
        AlternatePhone = Alternate,
        Voicemail = 8
    }
}
