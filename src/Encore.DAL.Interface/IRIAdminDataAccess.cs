/*
 * Companies are identified both by integer ids and by a pair of sold-to and ship-to strings;
 * creation, admin-account setup and activation all take that pair plus a csrID. Agreements carry
 * an acceptance date, digital signature, LicenseType and text, with or without a user name, and
 * resupply agreements also take an SRLicenseAgreedUser. GetConnection hands out a raw
 * IDbConnection, which is why System.Data is imported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.SR;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Company provisioning, company status, licence agreements and referral accounts.
    /// </summary>
    public interface IRIAdminDataAccess
    {
        /// <summary>
        /// Returns a bool, and the new company id comes back through an out parameter.
        /// </summary>
        bool CreateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string companyName, string csrID, string countryCode, string username, string password, out int companyID);

        bool CreateCompanyAdminAccount(string soldToCompanyID, string shipToCompanyID, string csrID, string username, string password);

        bool ActivateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string csrID, bool activate);

        bool CompanyActive(int ownedByCompanyID);

        /// <summary>
        /// Returns an int for the sold-to and ship-to pair rather than a bool.
        /// </summary>
        int CompanyExists(string soldToCompanyID, string shipToCompanyID);

        bool NamedCompanyExists(string companyName);

        bool IsServiceAgreementRecorded(string userName);

        bool IsBusinessAgreementRecorded(string userName);

        void InsertAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText);

        void InsertAgreement(string userName, DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText);

        void InsertResupplyAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, SRLicenseAgreedUser authorizedUser, string agreementText);

        /// <summary>
        /// The second overload also returns the new company id through out; LCID travels as an int
        /// with the admin credentials.
        /// </summary>
        void CreateReferralAccount(Company company, IList<UserPersonProfile> users, string adminUsername, string adminPassword, int LCID);

        void CreateReferralAccount(Company company, IList<UserPersonProfile> users, string adminUsername, string adminPassword, int LCID, out int companyID);

        /// <summary>
        /// Returns void, so any values it produces can only reach the caller through the Company
        /// object passed in.
        /// </summary>
        void GetUniqueSoldToShipTo(Company company, string soldToSeed, string shipToSeed);

        /// <summary>
        /// Results are written with a pass phrase and initial user name, then read back by result
        /// id and the same pass phrase.
        /// </summary>
        string GetReferralAccountCreationResult(int resultId, string passPhrase);

        void InsertReferralAccountCreationResult(string passPhrase, string initialUsername, string refResult);

        IDbConnection GetConnection();
    }
}
