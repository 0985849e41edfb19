using System;
using Encore.DAL.Interface;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.Tests
{
    /// <summary>
    /// Stands in for AppConfigDataAccess and OfficeDataAccess (not in the build yet) under the DI names
    /// RIAdminDataAccess looks up: the company's and the office's guid from the stand-in's tables.
    /// (Guid.Empty when there is none).
    /// </summary>
    public class GuidLookups : IAppConfigDataAccess, IOfficeDataAccess
    {
        public Guid GetCompanyGuidById(int companyId)
        {
            return Utility.GetSafeGuid(StandIn.Sql("SELECT CAST(CompanyGUID AS NVARCHAR(36)) FROM Company WHERE CompanyID = @p0", companyId));
        }

        public Guid GetOfficeGuidById(int officeId)
        {
            return Utility.GetSafeGuid(StandIn.Sql("SELECT CAST(OfficeGUID AS NVARCHAR(36)) FROM Office WHERE OfficeID = @p0", officeId));
        }

        public int GetCompanyIdByOfficeId(int officeId)
        {
            return Utility.GetSafeInt(StandIn.Sql("SELECT CompanyID FROM Office WHERE OfficeID = @p0", officeId));
        }

        public int GetOfficeIdByPersonId(int personId)
        {
            return Utility.GetSafeInt(StandIn.Sql("SELECT OfficeID FROM Person WHERE PersonID = @p0", personId));
        }
    }
}
