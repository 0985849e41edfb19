namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A notification for a company.
    /// </summary>
    public class CompanyNotification : Notification
    {
        public CompanyNotification(int companyID)
        {
            CompanyID = companyID;
        }

        public int CompanyID { get; set; }
    }
}
