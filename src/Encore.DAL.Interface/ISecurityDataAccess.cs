/*
 * Issued tokens are found by a token string or by machine id bytes plus service name and version,
 * with overloads that add a job set id or use a web service id instead. A token can then be
 * locked, renewed or inserted. Failed logins are recorded per user and counted within a TimeSpan,
 * alongside explicit lockout. Roles and authorization rules are listed, created and deleted by
 * name.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.Security;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Authentication tokens, logins and lockout, roles and authorization rules.
    /// </summary>
    public interface ISecurityDataAccess
    {
        IssuedAuthenticationToken GetIssuedToken(string strToken, string serviceName, string serviceVersion);

        IssuedAuthenticationToken GetIssuedToken(byte[] machineId, string serviceName, string serviceVersion);

        IssuedAuthenticationToken GetIssuedToken(byte[] machineId, string serviceName, string serviceVersion, int jobSetID);

        IssuedAuthenticationToken GetIssuedToken(string strToken, int webServiceId);

        void InsertAuthenticationToken(IssuedAuthenticationToken issuedToken);

        void UpdateTokenLock(IssuedAuthenticationToken issuedToken, bool tokenLock);

        void RenewToken(IssuedAuthenticationToken issuedToken);

        IList<ExternalAuthorization> GetExternalAuthorizations();

        void InsertSuccessfulLogin(EncoreIdentity identity);

        void InsertFailedLoginAttempt(string username);

        /// <summary>
        /// Counts a user's failed attempts within the given TimeSpan.
        /// </summary>
        int GetFailedLoginCount(string username, TimeSpan timespan);

        /// <summary>
        /// lockoutFlag is an int, not a bool.
        /// </summary>
        void LockUserAccount(string username, int lockoutFlag);

        bool IsLockedOut(string username);

        AuthenticationType GetSystemAuthenticationType();

        /// <summary>
        /// Returns an EncoreIdentity and hands back lock state, stored password bytes, expiry days,
        /// last change date, roles and a deleted flag as outs; the password comes back as bytes,
        /// while ChangePassword takes a string.
        /// </summary>
        EncoreIdentity GetLoginInformation(string userName, out bool locked, out byte[] password, out int passwordExpirationDays, out DateTime lastPasswordChange, out IList<EncoreRoleType> roles, out bool userDeleted);

        void ChangePassword(string username, string newPassword);

        DateTime GetLastPasswordChangeDate(string username);

        void ExpirePassword(string username);

        IList<string> GetAllRoles();

        void CreateRole(string role);

        void DeleteRole(string role);

        IList<AuthorizationRule> GetAllRules();

        void InsertRule(string name, string expression);

        void DeleteRule(string name);

        /// <summary>
        /// Looks up one rule expression by a context string, while rules are inserted and deleted
        /// by name.
        /// </summary>
        string GetRuleExpression(string context);
    }
}
