/*
 * Looks up registered web services by name and version, returning an int identifier, all services,
 * the versions of one service, or the location of one version.
 */
using System.Collections.Generic;
using RI.Encore.Web.Containers.ServiceAppMgmt;

namespace Encore.DAL.Interface
{
    public interface IWebServiceMgmtDataAccess
    {
        int GetWebServiceIdentifier(string serviceName, string serviceVersion);

        IList<EncoreWebServiceInfo> GetAllServices();

        IList<EncoreWebServiceInfo> GetServiceVersions(string ServiceName);

        EncoreWebServiceInfo GetServiceLocation(string ServiceName, string ServiceVersion);
    }
}
