/*
 * Reads and writes authentication and authorization data in SQL Server through stored procedures.
 * The data covers issued tokens and the services they cover, login history and lockout, passwords,
 * roles and authorization rules. Each method builds an ISqlCommandWrapper from DBEncore, adds
 * parameters, runs it, and maps rows or output parameters into data containers. Any failure is
 * rethrown as a DataAccessException that keeps the original as its inner exception. Authorization
 * rules are also cached in a static dictionary shared by all instances: the first constructor call
 * loads it under a lock, and GetRuleExpression reads it before falling back to a per-name query.
 * Methods that read through an IDataReader call DBEncore.Disconnect in a finally block.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.DataContainers.Security;
using Encore.Utilities;
using System.Data;
using Encore.SqlServer.Contract;
using System.Text;
using System.Security.Cryptography;
namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// SQL Server implementation of ISecurityDataAccess; instance methods send the inherited
    /// Username as the acting user on most write and rule queries, while the rule cache is static
    /// and shared across instances.
    /// </summary>
    public class SecurityDataAccess : DALBase, ISecurityDataAccess
    {
        /// <summary>
        /// Guards the one-time load of _rulesMapping so that concurrent constructors do not each
        /// query and assign the cache.
        /// </summary>
        static object _rulesMappingLock = new object();
        /// <summary>
        /// Set to true only after GetAllRulesMapping returns successfully; if the load throws, it
        /// stays false and the next constructed instance tries again.
        /// </summary>
        static private bool _rulesMappingIsFilled = false;
        /// <summary>
        /// Builds a dictionary of business-level rules keyed by the rule's Description column,
        /// using this instance's Username for the GetAllRules procedure; it runs the same query as
        /// GetAllRules but indexes the rows by name.
        /// </summary>
        private Dictionary<string, AuthorizationRule> GetAllRulesMapping()
        {
            Dictionary<string, AuthorizationRule> allRulesMapping = new Dictionary<string, AuthorizationRule>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllRules"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    // The access level is fixed to Business here and in GetAllRules and
                    // GetRuleExpression, so the cache and the per-name fallback query the same
                    // level of rules.
                    cmd.AddInParameter("@AccessLevelID", SqlDbType.Int, (int)AccessLevelTypes.Business);

                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            AuthorizationRule authorizationRule = new AuthorizationRule();
                            authorizationRule.ID = Utility.GetSafeInt(dataReader["AuthorizationRuleID"]);
                            authorizationRule.Name = Utility.GetSafeString(dataReader["Description"]);
                            authorizationRule.Expression = Utility.GetSafeString(dataReader["Expression"]);

                            // Dictionary.Add throws on a repeated Description, so two rules
                            // sharing a name make the whole load fail with a DataAccessException
                            // rather than keeping either row.
                            allRulesMapping.Add(authorizationRule.Name, authorizationRule);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Because this is reached from the constructor through LoadRulesMapping, a failed
                // rule load makes construction of SecurityDataAccess throw.
                throw new DataAccessException("Could not retrieve all rules", exception);
            }
            finally
            {
                // Runs on success and failure alike, releasing the connection after the reader is
                // disposed.
                DBEncore.Disconnect();
            }

            return allRulesMapping;
        }
        /// <summary>
        /// Clears the stored failed-login attempts for one user; only called from LockUserAccount
        /// when the lock is being cleared, so later GetFailedLoginCount calls start from zero.
        /// </summary>
        private void DeleteFailedLoginAttempts(string username)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteFailedLogins"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);


                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not delete failed login attempts for " + username, exception);
            }
        }
        /// <summary>
        /// Inserts one token row for a single service id; the public overload calls this once per
        /// service, so a token covering three services produces three InsertToken calls with the
        /// same token value, user, machine id and expiry delta.
        /// </summary>
        private void InsertAuthenticationToken(string tokenValue, string userName, byte[] machineID, int deltaExpire, int serviceId)
        {
            try
            {

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertToken"))
                {
                    cmd.AddInParameter("@Token", SqlDbType.NVarChar, tokenValue);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);

                    // The machine id parameter is added only when the array is non-null and has at
                    // least one byte; a null or empty array leaves @MachineID out of the call
                    // entirely.
                    if (machineID != null && machineID.GetLength(0) > 0)
                        cmd.AddInParameter("@MachineID", SqlDbType.Binary, machineID);

                    cmd.AddInParameter("@DeltaExpire", SqlDbType.Int, deltaExpire);
                    cmd.AddInParameter("@WebServiceID", SqlDbType.Int, serviceId);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not insert token for user:  " + userName + ".", exception);
            }
        }
        /// <summary>
        /// Maps the GetToken result set into one token: the first row supplies the token value,
        /// user, dates, expiry delta and machine id, and every row, including the first,
        /// contributes one WebServiceId to Services. Returns null when the procedure yields no
        /// rows.
        /// </summary>
        private IssuedAuthenticationToken PopulateIssuedToken(ISqlCommandWrapper cmd)
        {
            IssuedAuthenticationToken issuedToken = null;
            try
            {
                using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                {
                    // An if rather than a loop because only the first row carries the token's own
                    // fields; the inner while below consumes the remaining rows for their service
                    // ids only.
                    if (dataReader.Read())
                    {
                        string tokenValue = Utility.GetSafeString(dataReader["Token"]);

                        issuedToken = new IssuedAuthenticationToken(tokenValue);
                        issuedToken.Username = Utility.GetSafeString(dataReader["Username"]);
                        issuedToken.DateCreated = Utility.GetSafeDateTime(dataReader["CreateDate"]);
                        issuedToken.DateExpire = Utility.GetSafeDateTime(dataReader["ExpireDate"]);
                        // CurrentDate comes from the database row, so callers compare expiry
                        // against the server's clock rather than the local one.
                        issuedToken.DateCurrent = Utility.GetSafeDateTime(dataReader["CurrentDate"]);
                        issuedToken.DeltaExpire = Utility.GetSafeInt(dataReader["DeltaExpire"]);

                        // if machine ID specified, get the actual bytes from it.
                        if (dataReader["MachineID"] != System.DBNull.Value)
                        {
                            // Only set when the column is not DBNull, so a token without a machine
                            // id keeps the container's default MachineID.
                            issuedToken.MachineID = (byte[])dataReader["MachineID"];
                        }

                        // Add our first certified service
                        int serviceId = Utility.GetSafeInt(dataReader["WebServiceId"]);
                        issuedToken.Services.Add(serviceId);

                        // Add any additionally certified services
                        while (dataReader.Read())
                        {
                            // For example, rows with WebServiceId 4, 7 and 9 yield Services [4, 7,
                            // 9]; the other columns of the second and later rows are not read.
                            serviceId = Utility.GetSafeInt(dataReader["WebServiceId"]);
                            issuedToken.Services.Add(serviceId);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Callers also catch and wrap, so a failure here reaches them as a
                // DataAccessException whose inner exception is this DataAccessException.
                throw new DataAccessException("Could not retrieve token", exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return issuedToken;
        }

        /// <summary>
        /// Checks the static flag before taking the lock so that instances created after the cache
        /// is filled skip locking altogether.
        /// </summary>
        public SecurityDataAccess()
        {
            if (!_rulesMappingIsFilled)
                LoadRulesMapping();
        }
        /// <summary>
        /// The flag is checked again inside the lock because another thread may have filled the
        /// cache between the constructor's check and acquiring the lock; only the first successful
        /// load assigns _rulesMapping.
        /// </summary>
        private void LoadRulesMapping()
        {
            lock (_rulesMappingLock)
            {
                if (!_rulesMappingIsFilled)
                {
                    // The dictionary is loaded with the Username of whichever instance got here
                    // first and is then shared by every later instance; nothing else in this class
                    // reassigns it.
                    _rulesMapping = GetAllRulesMapping();
                    _rulesMappingIsFilled = true;
                }
            }
        }

        #region ISecurityDataAccess Members
        /// <summary>
        /// Looks up a token by its value for a service identified by description and version; it
        /// and the other overloads differ only in which parameters they pass to the same GetToken
        /// procedure and share PopulateIssuedToken for mapping.
        /// </summary>
        public IssuedAuthenticationToken GetIssuedToken(string strToken, string serviceName, string serviceVersion)
        {
            IssuedAuthenticationToken issuedToken = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetToken"))
                {
                    cmd.AddInParameter("@Token", SqlDbType.NVarChar, strToken);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, serviceName);
                    cmd.AddInParameter("@Version", SqlDbType.NVarChar, serviceVersion);

                    // PopulateIssuedToken disconnects in its own finally block, so no disconnect
                    // is needed here.
                    issuedToken = PopulateIssuedToken(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not get token:  " + strToken, exception);
            }
            return issuedToken;
        }
        /// <summary>
        /// Looks up the token tied to a machine id rather than a token value, for the service given
        /// by description and version.
        /// </summary>
        public IssuedAuthenticationToken GetIssuedToken(byte[] machineId, string serviceName, string serviceVersion)
        {
            IssuedAuthenticationToken issuedToken = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetToken"))
                {
                    // Passed as VarBinary here, whereas InsertAuthenticationToken stores the
                    // machine id as Binary.
                    cmd.AddInParameter("@MachineID", SqlDbType.VarBinary, machineId);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, serviceName);
                    cmd.AddInParameter("@Version", SqlDbType.NVarChar, serviceVersion);

                    issuedToken = PopulateIssuedToken(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not get token by machine ID", exception);
            }
            return issuedToken;
        }
        public IssuedAuthenticationToken GetIssuedToken(byte[] machineId, string serviceName, string serviceVersion, int jobSetID)
        {
            IssuedAuthenticationToken issuedToken = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetToken"))
                {
                    cmd.AddInParameter("@MachineID", SqlDbType.VarBinary, machineId);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, serviceName);
                    cmd.AddInParameter("@Version", SqlDbType.NVarChar, serviceVersion);
                    cmd.AddInParameter("@JobSetID", SqlDbType.Int, jobSetID);

                    issuedToken = PopulateIssuedToken(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not get token by machine ID", exception);
            }
            return issuedToken;
        }
        /// <summary>
        /// Looks up a token by value and numeric web service id instead of service description and
        /// version.
        /// </summary>
        public IssuedAuthenticationToken GetIssuedToken(string strToken, int webServiceId)
        {
            IssuedAuthenticationToken issuedToken = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetToken"))
                {
                    cmd.AddInParameter("@Token", SqlDbType.NVarChar, strToken);
                    cmd.AddInParameter("@WebServiceID", SqlDbType.Int, webServiceId);
                    issuedToken = PopulateIssuedToken(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not get token by machine ID", exception);
            }
            return issuedToken;
        }

        /// <summary>
        /// Writes the token once per entry in issuedToken.Services by delegating to the private
        /// overload; an empty Services list inserts nothing and raises no error.
        /// </summary>
        public void InsertAuthenticationToken(IssuedAuthenticationToken issuedToken)
        {
            string tokenValue = issuedToken.Value;
            string userName = issuedToken.Username;
            int deltaExpire = issuedToken.DeltaExpire;
            byte[] machinID = issuedToken.MachineID;

            IList<int> serviceIds = issuedToken.Services;
            foreach (int serviceId in serviceIds)
            {
                InsertAuthenticationToken(tokenValue, userName, machinID, deltaExpire, serviceId);
            }
        }

        /// <summary>
        /// Sets or clears the locked flag on the stored token identified by its value; the token's
        /// other fields are not sent.
        /// </summary>
        public void UpdateTokenLock(IssuedAuthenticationToken issuedToken, bool tokenLock)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateTokenLock"))
                {
                    cmd.AddInParameter("@Token", SqlDbType.NVarChar, issuedToken.Value);
                    cmd.AddInParameter("@Locked", SqlDbType.Bit, tokenLock);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not update token lock:  " + issuedToken.Value, exception);
            }
        }

        /// <summary>
        /// Sends the token value and its DeltaExpire so the RenewToken procedure can extend the
        /// stored expiry.
        /// </summary>
        public void RenewToken(IssuedAuthenticationToken issuedToken)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("RenewToken"))
                {
                    cmd.AddInParameter("@Token", SqlDbType.NVarChar, issuedToken.Value);
                    cmd.AddInParameter("@DeltaExpire", SqlDbType.NVarChar, issuedToken.DeltaExpire);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not renew token:  " + issuedToken.Value, exception);
            }
        }



        #endregion


        #region ISecurityDataAccess Members

        /// <summary>
        /// Returns one ExternalAuthorization per row for this instance's Username; an empty result
        /// gives an empty list, never null.
        /// </summary>
        public IList<ExternalAuthorization> GetExternalAuthorizations()
        {
            IList<ExternalAuthorization> authorizations = new List<ExternalAuthorization>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetExternalAuthorizations"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);

                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            // CompanyID and OfficeID go to the constructor while the authorized
                            // company, access level and authorizing office details are set
                            // afterwards from the same row.
                            ExternalAuthorization authorization = new ExternalAuthorization(Utility.GetSafeInt(dataReader["CompanyID"]), Utility.GetSafeInt(dataReader["OfficeID"]));
                            authorization.AuthorizedCompanyName = Utility.GetSafeString(dataReader["CompanyName"]);
                            authorization.AuthorizedCompanyId = Utility.GetSafeInt(dataReader["AuthorizedCompanyID"]);
                            authorization.AuthorizedCompanyGuid = Utility.GetSafeGuid(dataReader["CompanyGuid"]);
                            // The integer column is cast straight to the enum, so an id with no
                            // matching member is kept as an undefined enum value rather than
                            // rejected.
                            authorization.AuthorizedAccessLevelType = (AccessLevelTypes)Utility.GetSafeInt(dataReader["AccessLevelID"]);
                            authorization.AuthorizedCompanyType = (CompanyTypes)Utility.GetSafeInt(dataReader["CompanyTypeID"]);
                            authorization.AuthorizingOfficeName = Utility.GetSafeString(dataReader["OfficeName"]);
                            authorization.AuthorizingOfficeGuid = Utility.GetSafeGuid(dataReader["OfficeGuid"]);

                            authorizations.Add(authorization);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve external authorizations for user: " + this.Username, exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return authorizations;
        }

        /// <summary>
        /// Records a successful login using both the identity's numeric UserId and its Name.
        /// </summary>
        public void InsertSuccessfulLogin(EncoreIdentity identity)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertSuccessfulLogin"))
                {
                    cmd.AddInParameter("@UserID", SqlDbType.Int, identity.UserId);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, identity.Name);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not insert user login history for id: " + identity.UserId, exception);
            }
        }

        /// <summary>
        /// Appends one failed attempt for the user; GetFailedLoginCount later counts these rows
        /// within a time window and DeleteFailedLoginAttempts clears them.
        /// </summary>
        public void InsertFailedLoginAttempt(string username)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertFailedLogin"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not insert failed login for " + username, exception);
            }
        }

        /// <summary>
        /// Counts a user's failed attempts newer than the given window by filtering rows in memory
        /// rather than in the procedure.
        /// </summary>
        public Int32 GetFailedLoginCount(string username, TimeSpan timespan)
        {
            Int32 failedLoginCount = 0;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetFailedLoginAttempts"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);

                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        // The cutoff is taken from UTC now, so AttemptDate values are compared as
                        // UTC. For example, with a 15-minute window at 12:00 UTC the cutoff is
                        // 11:45; an attempt at 11:50 counts, one at exactly 11:45 does not because
                        // the test is strict.
                        DateTime lookupDate = DateTime.UtcNow.Subtract(timespan);
                        while (dataReader.Read())
                        {
                            DateTime loginDate = Utility.GetSafeDateTime(dataReader["AttemptDate"]);

                            // A zero window puts the cutoff at now, so only attempts dated later
                            // than the call are counted; a negative window moves the cutoff into
                            // the future.
                            if (lookupDate < loginDate)
                                failedLoginCount++;
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve all password failures", exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return failedLoginCount;
        }

        /// <summary>
        /// Sets the lock state of another user's account, recording this instance's Username as the
        /// user making the change.
        /// </summary>
        public void LockUserAccount(string username, int lockoutFlag)
        {
            try
            {
                //# if we are turning off the lockout, delete all the failed logins
                if (lockoutFlag == 0)
                {
                    // Runs before the lock update, so if the delete fails the update is never
                    // attempted and the whole call fails; on success, unlocking also resets the
                    // failed-attempt count used for later lockout decisions.
                    DeleteFailedLoginAttempts(username);
                }

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("LockUserAccount"))
                {
                    cmd.AddInParameter("@LockingUsername", SqlDbType.NVarChar, this.Username);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    // Any non-zero flag is passed through unchanged; only zero triggers the
                    // cleanup above.
                    cmd.AddInParameter("@Locked", SqlDbType.Int, lockoutFlag);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not toggle locked flag for " + username, exception);
            }
        }

        /// <summary>
        /// Asks the IsLockedOut procedure for the user's state through a bit output parameter and
        /// returns it as a bool.
        /// </summary>
        public bool IsLockedOut(string username)
        {
            bool isLocked = false;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("IsLockedOut"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddOutParameter("@Locked", SqlDbType.Bit);

                    DBEncore.ExecuteNonQuery(cmd);

                    // The output value is read only after ExecuteNonQuery has run the procedure.
                    isLocked = Utility.GetSafeBoolean(cmd.GetParameterValue("Locked"));
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve lockout status for " + username, exception);
            }

            return isLocked;
        }

        #endregion


        #region ISecurityDataAccess Members

        /// <summary>
        /// Returns the system-wide authentication type from the first row of
        /// GetSystemAuthentication; when the procedure returns no rows, Basic is kept.
        /// </summary>
        public AuthenticationType GetSystemAuthenticationType()
        {
            AuthenticationType authType = AuthenticationType.Basic;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetSystemAuthentication"))
                {
                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            DataRow dataRow = dataTable.Rows[0];

                            // Cast from the stored integer without checking that the value is a
                            // defined AuthenticationType member.
                            authType = (AuthenticationType)Utility.GetSafeInt(dataRow["AuthenticationTypeID"]);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve system authentication type", exception);
            }

            return authType;
        }

        /// <summary>
        /// Fetches everything needed to validate a login in one call: the identity comes back as
        /// the return value, and the lock state, stored password bytes, expiry policy, roles and
        /// deleted flag come back through out parameters.
        /// </summary>
        public EncoreIdentity GetLoginInformation(string userName, out bool locked, out byte[] password,
                                                out int passwordExpirationDays, out DateTime lastPasswordChange, out IList<EncoreRoleType> roles, out bool userDeleted)
        {
            EncoreIdentity identity = null;
            locked = false;
            // These defaults are what every out parameter holds when the user is not found, since
            // they are only overwritten inside the userId >= 1 branch.
            passwordExpirationDays = -1; // -1 is not set, 0 is never expire
            lastPasswordChange = DateTime.MinValue; // no min sql value
            password = null;
            // A fresh empty list, so callers always receive a non-null roles collection even for
            // an unknown user.
            roles = new List<EncoreRoleType>();
            userDeleted = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetUserLoginInformation"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);

                    cmd.AddOutParameter("@UserID", SqlDbType.Int);
                    cmd.AddOutParameter("@CompanyID", SqlDbType.SmallInt);
                    cmd.AddOutParameter("@CompanyTypeID", SqlDbType.TinyInt);
                    cmd.AddOutParameter("@OfficeTypeID", SqlDbType.TinyInt);
                    cmd.AddOutParameter("@PatientAccessFilter", SqlDbType.Int);
                    cmd.AddOutParameter("@PersonGUID", SqlDbType.UniqueIdentifier);
                    cmd.AddOutParameter("@Password", SqlDbType.VarBinary);
                    cmd.AddOutParameter("@Locked", SqlDbType.Bit);
                    cmd.AddOutParameter("@PasswordExpirationDays", SqlDbType.Int);
                    cmd.AddOutParameter("@LastPasswordChange", SqlDbType.SmallDateTime);
                    cmd.AddOutParameter("@OfficeID", SqlDbType.Int);
                    cmd.AddOutParameter("@OfficeCountry", SqlDbType.NVarChar);
                    cmd.AddOutParameter("@Deleted", SqlDbType.Bit);
                    cmd.AddOutParameter("@CompanyCountryID", SqlDbType.SmallInt);

                    // Filling the table consumes the result set, after which the output parameters
                    // below can be read; the table rows carry the user's role ids.
                    using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                    {
                        int userId = Utility.GetSafeInt(cmd.GetParameterValue("@UserID"));
                        // A user id of zero or less, including the value GetSafeInt yields for a
                        // missing user, means no such login; the method then returns null and
                        // leaves the defaults above in place.
                        if (userId >= 1)
                        {
                            identity = new EncoreIdentity(userName);
                            identity.UserId = userId;
                            identity.CompanyId = Utility.GetSafeInt(cmd.GetParameterValue("@CompanyID"));
                            identity.CompanyType = (CompanyTypes)Utility.GetSafeInt(cmd.GetParameterValue("@CompanyTypeID"));
                            identity.OfficeType = (OfficeTypes)Utility.GetSafeInt(cmd.GetParameterValue("@OfficeTypeID"));
                            identity.PatientAccessFilter = (PatientAccessFilter)Utility.GetSafeInt(cmd.GetParameterValue("@PatientAccessFilter"));
                            identity.PersonGuid = Utility.GetSafeGuid(cmd.GetParameterValue("@PersonGUID"));
                            identity.OfficeId = Utility.GetSafeInt(cmd.GetParameterValue("@OfficeID"));
                            // The office country string is passed through
                            // LocalizationFormatUtilities.GetDefaultCountry before being stored.
                            identity.OfficeCountry = LocalizationFormatUtilities.GetDefaultCountry(Utility.GetSafeString(cmd.GetParameterValue("@OfficeCountry")));
                            Int32 companyCountryId = Utility.GetSafeInt(cmd.GetParameterValue("@CompanyCountryID"));
                            // The company country is assigned only when the id matches a defined
                            // Country member; otherwise the identity keeps its default
                            // CompanyCountry.
                            if (Enum.IsDefined(typeof(Country), companyCountryId))
                            {
                                identity.CompanyCountry = (Country)companyCountryId;
                            }
                            // The raw stored password bytes are returned to the caller for
                            // comparison; ChangePassword stores them as a SHA1 digest.
                            password = (byte[])cmd.GetParameterValue("@Password");
                            locked = Utility.GetSafeBoolean(cmd.GetParameterValue("@Locked"));
                            passwordExpirationDays = Utility.GetSafeInt(cmd.GetParameterValue("@PasswordExpirationDays"));
                            lastPasswordChange = Utility.GetSafeDateTime(cmd.GetParameterValue("@LastPasswordChange"));
                            userDeleted = Utility.GetSafeBoolean(cmd.GetParameterValue("@Deleted"));

                            foreach (DataRow dr in dataTable.Rows)
                            {
                                // Each role row's RoleID is translated through
                                // DAToEncoreUserRoleMappingUtility before being added to the roles
                                // list.
                                roles.Add(DAToEncoreUserRoleMappingUtility.mapDAtoEAUserRoles(Utility.GetSafeInt(dr["RoleID"])));
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve Login information for username: " + userName, exception);
            }

            return identity;
        }

        /// <summary>
        /// Hashes the new password and stores it for the named user, falling back to this
        /// instance's own Username when no name is given.
        /// </summary>
        public void ChangePassword(string username, string newPassword)
        {
            try
            {
                // Convert the password string to a binary representation
                byte[] passwordInBytes;
                string currentUsername = username;
                // Null or empty means the acting user is changing their own password; the
                // procedure still receives this.Username separately as the acting user.
                if (string.IsNullOrEmpty(currentUsername))
                    currentUsername = this.Username;

                // Use input string to calculate SHA1 hash
                using (SHA1 sha1 = SHA1.Create())
                {
                    // SHA1 always yields a 20-byte digest, which is what reaches the database; a
                    // null newPassword makes GetBytes throw, and that exception is wrapped below.
                    passwordInBytes = sha1.ComputeHash(Encoding.ASCII.GetBytes(newPassword));
                }
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ChangePasswordByName"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    cmd.AddInParameter("@name", SqlDbType.NVarChar, currentUsername);
                    cmd.AddInParameter("@password", SqlDbType.Binary, passwordInBytes);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not change password for user " + username, exception);
            }
        }

        /// <summary>
        /// Returns the first column of the first row from GetPasswordLastChangedByUser, converted
        /// with GetSafeDateTime; DateTime.MinValue is only the initial value before that
        /// conversion.
        /// </summary>
        public DateTime GetLastPasswordChangeDate(string username)
        {
            DateTime lastChangeDate = DateTime.MinValue;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPasswordLastChangedByUser"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);

                    lastChangeDate = Utility.GetSafeDateTime(DBEncore.ExecuteScalar(cmd));
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve last password change for user " + username, exception);
            }

            return lastChangeDate;
        }

        /// <summary>
        /// Marks the user's password as expired through ExpirePasswordByUser; what that does to
        /// later logins is decided by the procedure and by GetLoginInformation's callers.
        /// </summary>
        public void ExpirePassword(string username)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ExpirePasswordByUser"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not expire password for user " + username, exception);
            }
        }

        /// <summary>
        /// Returns role descriptions in the order the GetAllRoles procedure yields them; an empty
        /// result gives an empty list.
        /// </summary>
        public IList<string> GetAllRoles()
        {
            IList<string> allRoles = new List<string>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllRoles"))
                {
                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            // The role id is passed through the mapping utility, but only the
                            // Description column is added to the result.
                            DAToEncoreUserRoleMappingUtility.mapDAtoEAUserRoles(Utility.GetSafeInt(dataReader["RoleID"]));
                            allRoles.Add(Utility.GetSafeString(dataReader["Description"]));
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve all roles", exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return allRoles;
        }

        /// <summary>
        /// Creates a role by name, sending this instance's Username as the acting user.
        /// </summary>
        public void CreateRole(string role)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertRole"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    cmd.AddInParameter("@name", SqlDbType.NVarChar, role);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not create role " + role, exception);
            }
        }

        /// <summary>
        /// Deletes a role by name, sending this instance's Username as the acting user.
        /// </summary>
        public void DeleteRole(string role)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteRoleByName"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    cmd.AddInParameter("@name", SqlDbType.NVarChar, role);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not delete role " + role, exception);
            }
        }

        /// <summary>
        /// Runs the same GetAllRules query as the cache loader but returns a fresh list each time;
        /// repeated names are allowed here, and the static cache is neither read nor updated.
        /// </summary>
        public IList<AuthorizationRule> GetAllRules()
        {
            IList<AuthorizationRule> allRules = new List<AuthorizationRule>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllRules"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    cmd.AddInParameter("@AccessLevelID", SqlDbType.Int, (int)AccessLevelTypes.Business);

                    using (IDataReader dataReader = DBEncore.GetDataReader(cmd))
                    {
                        while (dataReader.Read())
                        {
                            AuthorizationRule authorizationRule = new AuthorizationRule();
                            authorizationRule.ID = Utility.GetSafeInt(dataReader["AuthorizationRuleID"]);
                            authorizationRule.Name = Utility.GetSafeString(dataReader["Description"]);
                            authorizationRule.Expression = Utility.GetSafeString(dataReader["Expression"]);

                            allRules.Add(authorizationRule);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve all rules", exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return allRules;
        }
        /// <summary>
        /// Static rule cache keyed by rule name with the default case-sensitive string comparison;
        /// it stays null until LoadRulesMapping succeeds.
        /// </summary>
        private static Dictionary<string, AuthorizationRule> _rulesMapping;

        /// <summary>
        /// Inserts a rule into the database only; _rulesMapping is not updated, so
        /// GetRuleExpression finds the new name through its database fallback.
        /// </summary>
        public void InsertRule(string name, string expression)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertRule"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    cmd.AddInParameter("@name", SqlDbType.NVarChar, name);
                    cmd.AddInParameter("@expression", SqlDbType.NVarChar, expression);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not insert rule " + name, exception);
            }
        }

        /// <summary>
        /// Deletes a rule by name in the database only; an entry already held in _rulesMapping is
        /// not removed by this method.
        /// </summary>
        public void DeleteRule(string name)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteRuleByName"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, name);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not delete rule " + name, exception);
            }
        }

        /// <summary>
        /// Returns the expression for the named rule, taking it from the static cache when present
        /// and otherwise querying GetRule with this instance's Username at the Business access
        /// level; returns null when neither source has the name.
        /// </summary>
        public string GetRuleExpression(string context)
        {
            string expression = null;

            try
            {
                // A null cache skips ContainsKey, so a null context only reaches the dictionary
                // when the cache exists, where ContainsKey throws and the exception is wrapped
                // below.
                if (_rulesMapping == null || !_rulesMapping.ContainsKey(context))
                {
                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetRule"))
                    {
                        cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                        cmd.AddInParameter("@name", SqlDbType.NVarChar, context);
                        cmd.AddInParameter("@AccessLevelID", SqlDbType.Int, (int)AccessLevelTypes.Business);

                        using (DataTable dataTable = DBEncore.GetDataTable(cmd))
                        {
                            // Only the first returned row is used; with no rows, expression stays
                            // null.
                            if (dataTable.Rows.Count > 0)
                            {
                                DataRow dataRow = dataTable.Rows[0];

                                expression = Utility.GetSafeString(dataRow["Expression"]);
                            }
                        }
                    }
                }
                else
                    expression = _rulesMapping[context].Expression;
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException("Could not retrieve expression for " + context, exception);
            }

            return expression;
        }
        #endregion
    }
}
