/*
 * Holds audit log search criteria: a username, optional start and end dates, an optional integer
 * action code and a flag for including usage.
 */
using System;

namespace Encore.DAL.Interface
{
    public interface IAuditLogFilter
    {
        string Username { get; set; }

        DateTime? StartDate { get; set; }

        DateTime? EndDate { get; set; }

        int? UserAction { get; set; }

        bool IncludeUsage { get; set; }
    }
}
