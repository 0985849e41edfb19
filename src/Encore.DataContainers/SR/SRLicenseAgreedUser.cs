namespace Encore.DataContainers.SR
{
    /// <summary>
    /// Who authorized the company's acceptance of the resupply agreement.
    /// </summary>
    public class SRLicenseAgreedUser
    {
        public string AuthorizerName { get; set; }

        public string AuthorizerTitle { get; set; }

        public string AuthorizerContact { get; set; }

        public string AuthorizerPhone { get; set; }

        public string AuthorizerEmail { get; set; }
    }
}
