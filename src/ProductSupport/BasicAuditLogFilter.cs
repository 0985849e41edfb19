using System;
using Encore.DataContainers;
using Encore.DAL.Interface;

namespace Encore.DAL.SQLServer.ProductSupport
{
    /// <summary>
    /// Filter information for querying audit log.
    /// </summary>
    public class BasicAuditLogFilter : IBasicAuditLogFilter
    {
        /// <summary>
        /// The specific user whose logs are to be displayed.
        /// </summary>
        public string Username { get; set; }

        /// <summary> 
        /// Start Date
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// End Date
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Type of activity during which the action was performed on the DataContainer.
        /// </summary>
        public UserAction? UserAction { get; set; }

        /// <summary>
        /// ID of the Company being viewed by an administrator or someone currently logged in
        /// </summary>
        public int? CompanyID { get; set; }
    }
}
