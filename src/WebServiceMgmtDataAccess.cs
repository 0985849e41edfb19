/*
 * Reads web service registration data through stored procedures on the DBEncore connection. The
 * lookup by name and version returns an integer through an output parameter, while the three list
 * queries each build a command, add their filters and hand it to one shared reader routine that
 * maps rows into EncoreWebServiceInfo objects. Failures in the id lookup and in the reader are
 * rethrown as DataAccessException with the original exception kept as the inner exception.
 */
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using RI.Encore.Web.Containers.ServiceAppMgmt;
using System;
using System.Collections.Generic;
using System.Data;

namespace Encore.DAL.SQLServer {
	public class WebServiceMgmtDataAccess : DALBase, IWebServiceMgmtDataAccess {
		public WebServiceMgmtDataAccess() {
		}
		public int GetWebServiceIdentifier(string serviceName, string serviceVersion) {
			var retVal = 0;
			try {
				using (var cmd = DBEncore.CreateCommand("GetWebServiceID")) {
					cmd.AddInParameter("@Description", SqlDbType.NVarChar, serviceName);
					cmd.AddInParameter("@Version", SqlDbType.NVarChar, serviceVersion);
					cmd.AddOutParameter("@WebServiceID", SqlDbType.Int, 4);

					DBEncore.ExecuteNonQuery(cmd);
					// The output parameter only holds its value after ExecuteNonQuery returns, so
					// it is read here, still inside the using block.
					retVal = Utility.GetSafeInt(cmd.GetParameterValue("WebServiceID"));
				}
			}
			catch (System.Exception ex) {
				throw new DataAccessException("Could not retrieve web service id for environment", ex);
			}

			return retVal;
		}
		private IList<EncoreWebServiceInfo> PopulateServices(ISqlCommandWrapper cmd) {
			var retVal = new List<EncoreWebServiceInfo>();
			try {
				using (var dr = DBEncore.GetDataReader(cmd)) {
					while (dr.Read()) {
						var id = Utility.GetSafeInt(dr["WebServiceID"]);
						// The stored number is cast straight to the enum, and a number with no
						// matching member still converts without error.
						var type = (EncoreWebServiceCatalogTypes)Utility.GetSafeInt(dr["WebServiceTypeID"]);
						var name = Utility.GetSafeString(dr["Description"]);
						var url = Utility.GetSafeString(dr["WebServiceURL"]);
						var version = Utility.GetSafeString(dr["Version"]);

						var serviceDef = new EncoreWebServiceInfo(id, type, name, version, url);
						retVal.Add(serviceDef);
					}
				}
			}
			catch (System.Exception ex) {
				throw new DataAccessException("Could not retrieve web services for environment", ex);
			}
			finally {
				// Disconnect runs on both success and failure, after the using block has already
				// disposed the reader.
				DBEncore.Disconnect();
			}

			return retVal;
		}
		public IList<EncoreWebServiceInfo> GetAllServices() {
			IList<EncoreWebServiceInfo> retVal;
			using (var cmd = DBEncore.CreateCommand("GetAllWebServices")) {
				// The command stays alive until PopulateServices has read every row.
				retVal = this.PopulateServices(cmd);
			}

			return retVal;
		}
		public IList<EncoreWebServiceInfo> GetServiceVersions(string ServiceName) {
			IList<EncoreWebServiceInfo> retVal;
			using (var cmd = DBEncore.CreateCommand("GetWebServiceVersions")) {
				cmd.AddInParameter("@Description", SqlDbType.NVarChar, ServiceName);
				retVal = this.PopulateServices(cmd);
			}

			return retVal;
		}
		public EncoreWebServiceInfo GetServiceLocation(string ServiceName, string ServiceVersion) {
			EncoreWebServiceInfo retVal = null;
			using (var cmd = DBEncore.CreateCommand("GetWebServiceLocations")) {
				cmd.AddInParameter("@Description", SqlDbType.NVarChar, ServiceName);
				cmd.AddInParameter("@Version", SqlDbType.NVarChar, ServiceVersion);
				var svcs = this.PopulateServices(cmd);
				// When several rows match, only the first is used, and when no row matches, null
				// is returned.
				if (svcs != null && svcs.Count > 0) {
					retVal = svcs[0];
				}
			}

			return retVal;
		}
	}
}
