using System;
using System.Data;
using Encore.Utilities;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.DataContainers;
using Encore.DAL.Interface;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Provides access to Encore database information security keys
    /// </summary>
	public class SecurityKeyDataAccess : DALBase, ISecurityKeyDataAccess
	{
		#region ISecurityKeysDataAccess Members

		/// <summary>
        /// Stores a key value with its related userID, create date, and expiration date
		/// </summary>
		/// <param name="userName">Username associated with key</param>
		/// <param name="keyValue">Value of the security key</param>
		/// <param name="createdDate">Date of key's creation</param>
        /// <param name="expirationDate">Date of key's expiration</param>
        public long StoreAccessKey(string userName, string keyValue, DateTime createdDate, DateTime expirationDate)
		{
			try
			{
				using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertAccessKey"))
				{
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
					cmd.AddInParameter("@AccessKey", SqlDbType.NVarChar, keyValue);
					cmd.AddInParameter("@CreatedDate", SqlDbType.DateTime, createdDate);
					cmd.AddInParameter("@ExpirationDate", SqlDbType.DateTime, expirationDate);
					cmd.AddOutParameter("@AccessKeyID", SqlDbType.BigInt);
					DBEncore.ExecuteNonQuery(cmd);
                    // The new row's identity comes back through the @AccessKeyID output parameter
                    // once the procedure has run; it is read through GetSafeInt64 so that a
                    // missing value does not throw a cast exception.
                    return Utility.GetSafeInt64(cmd.GetParameterValue("@AccessKeyID"));
				} // end using
			}
			catch (System.Exception e)
			{
                // Every failure, including one raised while the parameters are built, is rethrown
                // as a DataAccessException that names the user and both dates. The key value is
                // left out of the message.
                throw new DataAccessException("Could not insert access key for key, userName: " + userName
                                              + ", CreateDate: " + createdDate.ToString() + ", ExpirationDate: " + expirationDate.ToString(), e);
			}
		} // end StoreAccessKey(string, string, DateTime, DateTime)
	
		/// <summary>
		/// Attempts to retrieve information for a key based on its access key id
		/// </summary>
		/// <param name="keyID">ID of targeted identifier</param>
		/// <param name="userName">Username associated with key</param>
		/// <param name="keyValue">Value of the security key</param>
		/// <param name="createdDate">Date of key's creation</param>
		/// <param name="expirationDate">Date of key's expiration</param>
		/// <returns>true if successful, false otherwise</returns>
        public bool TryGetKeyValue(long keyID, out string userName, out string keyValue, out DateTime createdDate, out DateTime expirationDate )
		{
			try
			{
				using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAccessKey"))
				{
					cmd.AddInParameter("@AccessKeyID", SqlDbType.BigInt, keyID);
					// The output parameters are added without a size. Their length is whatever the
					// command wrapper gives them by default.
					cmd.AddOutParameter("@UserName", SqlDbType.NVarChar);
					cmd.AddOutParameter("@AccessKeyValue", SqlDbType.NVarChar);
					cmd.AddOutParameter("@CreateDate", SqlDbType.DateTime);
					cmd.AddOutParameter("@ExpirationDate", SqlDbType.DateTime);
                    DBEncore.ExecuteNonQuery(cmd);
                    userName = Utility.GetSafeString(cmd.GetParameterValue("@UserName"));
                    keyValue = Utility.GetSafeString(cmd.GetParameterValue("@AccessKeyValue"));
                    createdDate = Utility.GetSafeDateTime(cmd.GetParameterValue("@CreateDate"));
                    expirationDate = Utility.GetSafeDateTime(cmd.GetParameterValue("@ExpirationDate"));
                    // An empty or null key value counts as "not found". The out parameters are
                    // still assigned in that case, so callers must check the return value before
                    // they use them.
                    if(!string.IsNullOrEmpty(keyValue))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
				} // end using
			}
			catch (System.Exception e)
			{
				// The out values are never assigned on this path, which C# allows only because the
				// method throws here.
				throw new DataAccessException("Could not retrieve access key for keyID: " + keyID.ToString(), e);
			}
		} // end TryGetKeyValue(long, out string, out string, out DateTime, out DateTime)
        #endregion
    } // end SecurityKeyDataAccess
} // end Encore.DAL.SQLServer
