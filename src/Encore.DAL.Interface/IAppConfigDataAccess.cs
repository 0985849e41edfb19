/*
 * Looks up a company's Guid from its integer company id.
 */
using System;

namespace Encore.DAL.Interface
{
    public interface IAppConfigDataAccess
    {
        Guid GetCompanyGuidById(int companyId);
    }
}
