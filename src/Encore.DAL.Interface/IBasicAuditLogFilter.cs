/*
 * Holds audit log search criteria like IAuditLogFilter, except the action is a nullable UserAction
 * rather than an int and an optional company id can also be set.
 */
using System;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    public interface IBasicAuditLogFilter
    {
        string Username { get; set; }

        DateTime? StartDate { get; set; }

        DateTime? EndDate { get; set; }

        UserAction? UserAction { get; set; }

        int? CompanyID { get; set; }
    }
}
