/*
 * Exercises SecurityDataAccess against a freshly reset database that UserTests seeds, with one
 * fact per area: issued tokens, failed-login counting and lockout, login information, password
 * changes, roles, rules, the system authentication type and external authorizations. Each test
 * adds the extra rows it needs through StandIn.Sql and calls the data-access methods. It then
 * checks the results through the same class, through UserTests helpers or by querying tables
 * directly. Every call builds a new SecurityDataAccess, so only the database carries state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Security;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class SecurityTests : DatabaseTest
    {
        /// <summary>
        /// The DatabaseTest base constructor runs first and resets the database, so the seed goes
        /// into an empty one and no test sees rows left by another.
        /// </summary>
        public SecurityTests()
        {
            UserTests.Seed();
        }

        /// <summary>
        /// Acts as admin; the password test shows that an instance's Username decides whose
        /// password an empty-name ChangePassword call alters.
        /// </summary>
        private static SecurityDataAccess Security()
        {
            return new SecurityDataAccess { Username = "admin" };
        }

        [Fact]
        public void TokenIsIssuedFoundRenewedAndLocked()
        {
            // The lookups below name services by description and version, so WebService rows with
            // IDs 1 and 2 are inserted to match the service IDs the token lists.
            StandIn.Sql("INSERT INTO WebService (WebServiceTypeID, Description, Version, WebServiceURL) VALUES (1, 'Upload', '1.0', 'u'), (2, 'Download', '1.0', 'd')");
            // DeltaExpire starts at 30 so the later renewal to 600 is distinguishable; the
            // MachineID bytes are the key for the two machine-based lookups.
            IssuedAuthenticationToken token = new IssuedAuthenticationToken("tok1") { Username = "nurse", DeltaExpire = 30, MachineID = new byte[] { 1, 2, 3 } };
            token.Services.Add(1);
            token.Services.Add(2);

            Security().InsertAuthenticationToken(token);
            IssuedAuthenticationToken read = Security().GetIssuedToken("tok1", "Download", "1.0");

            // The array comparison is order-sensitive, so both service IDs must come back in the
            // order they were added.
            Assert.Equal(new[] { 1, 2 }, read.Services.ToArray());
            Assert.Equal("nurse", read.Username);
            Assert.True(read.DateExpire > read.DateCurrent);
            Assert.Equal("tok1", Security().GetIssuedToken(new byte[] { 1, 2, 3 }, "Upload", "1.0").Value);
            Assert.Equal("tok1", Security().GetIssuedToken(new byte[] { 1, 2, 3 }, "Upload", "1.0", 5).Value);
            token.DeltaExpire = 600;
            Security().RenewToken(token);
            Assert.Equal(600, Security().GetIssuedToken("tok1", 2).DeltaExpire);
            // Once locked, the same lookup returns null rather than a token marked as locked.
            Security().UpdateTokenLock(token, true);
            Assert.Null(Security().GetIssuedToken("tok1", 2));
        }

        [Fact]
        public void FailedLoginsAreCountedAndClearedWhenUnlocked()
        {
            UserTests.NewProfile("nurse");

            Security().InsertFailedLoginAttempt("nurse");
            Security().InsertFailedLoginAttempt("nurse");
            // Locking does not reset the count: both attempts still fall inside the five-minute
            // window checked next.
            Security().LockUserAccount("nurse", 1);

            Assert.Equal(2, Security().GetFailedLoginCount("nurse", TimeSpan.FromMinutes(5)));
            Assert.True(Security().IsLockedOut("nurse"));
            // Passing 0 unlocks, and the count check after it shows that unlocking also clears the
            // recorded failures.
            Security().LockUserAccount("nurse", 0);
            Assert.False(Security().IsLockedOut("nurse"));
            Assert.Equal(0, Security().GetFailedLoginCount("nurse", TimeSpan.FromMinutes(5)));
        }

        [Fact]
        public void LoginInformationCarriesIdentityRolesAndPassword()
        {
            int id = UserTests.NewProfile("nurse", EncoreRoleType.Clinician).WhoAmI.Id;
            // Everything except the identity comes back through out parameters; expirationDays and
            // deleted are not asserted.
            bool locked, deleted; byte[] password; int expirationDays; DateTime lastChange; IList<EncoreRoleType> roles;

            EncoreIdentity identity = Security().GetLoginInformation("nurse", out locked, out password, out expirationDays, out lastChange, out roles, out deleted);
            // Recording the login writes one LoginHistory row for the user, which the direct count
            // query below checks.
            Security().InsertSuccessfulLogin(identity);

            Assert.Equal(id, identity.UserId);
            Assert.Equal(UserTests.OfficeId, identity.OfficeId);
            Assert.Equal(Country.Canada, identity.CompanyCountry);
            // The stored password comes back as the same SHA-1 bytes that UserTests.Sha1 produces
            // for the seeded password.
            Assert.Equal(UserTests.Sha1("Secret1"), password);
            Assert.Equal(new[] { EncoreRoleType.Clinician }, roles.ToArray());
            Assert.True(lastChange > DateTime.Now.AddMinutes(-5));
            Assert.Equal(1, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM LoginHistory WHERE UserID = @p0", id)));
            // An unknown empty username yields null instead of throwing.
            Assert.Null(Security().GetLoginInformation("", out locked, out password, out expirationDays, out lastChange, out roles, out deleted));
        }

        [Fact]
        public void PasswordIsChangedHashedAndExpired()
        {
            UserTests.NewProfile("nurse");

            Security().ChangePassword("nurse", "Fresh9");

            Assert.Equal(UserTests.Sha1("Fresh9"), UserTests.Users().GetPasswordHash("nurse"));
            Assert.True(Security().GetLastPasswordChangeDate("nurse") > DateTime.Now.AddMinutes(-5));
            // With an empty name, the change applies to the instance's own Username, here the
            // nurse.
            new SecurityDataAccess { Username = "nurse" }.ChangePassword("", "Own7");
            Assert.Equal(UserTests.Sha1("Own7"), UserTests.Users().GetPasswordHash("nurse"));
            // Expiring moves the last-change date far into the past instead of clearing it.
            Security().ExpirePassword("nurse");
            Assert.True(Security().GetLastPasswordChangeDate("nurse") < new DateTime(2000, 1, 1));
        }

        [Fact]
        public void RolesAreCreatedListedAndDeleted()
        {
            Security().CreateRole("Auditor");
            Assert.Contains("Auditor", Security().GetAllRoles());

            Security().DeleteRole("Auditor");
            Assert.DoesNotContain("Auditor", Security().GetAllRoles());
        }

        [Fact]
        public void RulesAreInsertedReadAndDeleted()
        {
            Security().InsertRule("CanEdit", "Role == 'Admin'");

            Assert.Equal("Role == 'Admin'", Security().GetRuleExpression("CanEdit"));
            Assert.Equal("CanEdit", Security().GetAllRules().Single().Name);
            Security().DeleteRule("CanEdit");
            Assert.Empty(Security().GetAllRules());
            Assert.Null(Security().GetRuleExpression("Unknown"));
        }

        [Fact]
        public void SystemAuthenticationTypeDefaultsToBasic()
        {
            // With no SystemAuthentication row the type is Basic; after a row with ID 2 is added
            // it reads back as Windows.
            Assert.Equal(AuthenticationType.Basic, Security().GetSystemAuthenticationType());
            StandIn.Sql("INSERT INTO SystemAuthentication (AuthenticationTypeID) VALUES (2)");
            Assert.Equal(AuthenticationType.Windows, Security().GetSystemAuthenticationType());
        }

        [Fact]
        public void ExternalAuthorizationsOfTheUsersCompanyAreListed()
        {
            // SCOPE_IDENTITY is cast to INT in the same batch so the scalar returned is the new
            // partner company's integer ID.
            int partner = Convert.ToInt32(StandIn.Sql("INSERT INTO Company (CompanyGUID, CompanyName, CompanyTypeID) VALUES (NEWID(), 'Sleep Partner', 2); SELECT CAST(SCOPE_IDENTITY() AS INT)"));
            StandIn.Sql("INSERT INTO ExternalAuthorization (OfficeID, AuthorizedCompanyID, AccessLevelID) VALUES (@p0, @p1, 2)", UserTests.OfficeId, partner);

            ExternalAuthorization authorization = Security().GetExternalAuthorizations().Single();

            // Type 2 reads back as SleepLab and access level 2 as Clinical; the company, office
            // and office name come from the UserTests seed.
            Assert.Equal(new object[] { UserTests.CompanyId, UserTests.OfficeId, partner, "Sleep Partner", CompanyTypes.SleepLab, AccessLevelTypes.Clinical, "Main Office" },
                new object[] { authorization.CompanyId, authorization.OfficeId, authorization.AuthorizedCompanyId, authorization.AuthorizedCompanyName, authorization.AuthorizedCompanyType, authorization.AuthorizedAccessLevelType, authorization.AuthorizingOfficeName });
            // NEWID generated the GUID, so only that it isn't empty is checked.
            Assert.NotEqual(Guid.Empty, authorization.AuthorizedCompanyGuid);
        }
    }
}
