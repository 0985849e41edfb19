using System;
using Encore.DAL.Interface;

namespace Encore.DAL.SQLServer.ProductSupport
{
    /// <summary>
    /// Filter information for querying audit log.
    /// </summary>
    public class AuditLogFilter : IAuditLogFilter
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
        public int? UserAction { get; set; }

        /// <summary>
        /// Built in basic filter to return most common audit log entries.
        /// </summary>
        public bool IncludeUsage { get; set; }
    }
}
