/*
 * Declares user account storage, keyed by username string or by int user ID depending on the
 * method. Reads return profiles, identities, roles and preferences for one user. Writes cover
 * creating, updating and deleting users, password hashes and history, physician authorization and
 * invitations, office moves and patient-group assignment. Passwords cross this interface as
 * byte-array hashes, except in AddUser, which takes a plain string.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Users: accounts, profiles, identities, passwords, preferences, physicians and patient groups.
    /// </summary>
    public interface IUserDataAccess
    {
        void AuthorizePhysician(string username, int physicianID, bool authorize);

        IList<Physician> GetPhysiciansByFilter(PhysicianSearchType searchType, string searchText);

        IList<Physician> GetAuthorizedPhysicians(string username);

        bool UserExists(string username);

        IList<UserPersonProfile> GetUsersByRole(EncoreRoleType roleType);

        /// <summary>
        /// Paged search: page and resultsPerPage select the slice, orderBy and sortOrder are passed
        /// as strings, and the total page count comes back through pageCount.
        /// </summary>
        IList<ClinicianSearchResult> GetClinicianSearchResults(string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        /// <summary>
        /// Takes the username before the change separately from the profile, plus a flag and a
        /// byte-array hash for recording the password.
        /// </summary>
        bool UpdateUserPerson(string originalUserName, UserPersonProfile profile, bool recordPassword, byte[] recordPasswordHash);

        /// <summary>
        /// preferenceValue is typed object, matching the object values GetUserPreferences returns
        /// keyed by int preference ID.
        /// </summary>
        void UpdateUserPreference(int userId, int preferenceId, object preferenceValue);

        void DeleteUser(string username);

        IList<UserPersonProfile> GetAllUsers(UserStatus userStatus);

        IList<UserPersonProfile> GetUsersByOfficeAndRole(int officeID, EncoreRoleType roleType);

        IList<string> GetUsersByStatus(UserStatus status);

        void SetPersonRoles(UserPersonProfile userPerson);

        bool CreateUserPerson(UserPersonProfile profile, int pwdExpirationOffset);

        byte[] GetPasswordHash(string username);

        IList<EncoreRoleType> GetUserRoles(string username);

        EncoreIdentity GetIdentity(int userId);

        IDictionary<int, object> GetUserPreferences(int userId);

        EncoreIdentity GetIdentity(string username);

        Person GetPersonByUserId(int userId);

        UserPersonProfile GetProfile(string username);

        UserPersonProfile GetProfile(int userId);

        bool HasAssignedPatients(string username);

        bool CreatePhysicianFromProfile(UserPersonProfile phy);

        bool UpdatePhysicianFromProfile(string oldUsername, UserPersonProfile profile);

        int GetCompanyIDByUsername(string username);

        bool IsPasswordInHistory(string username, byte[] passwordHash);

        void ConfirmPhysicianInvitation(PhysicianInvitation physicianInvitation);

        void InsertPhysicianInvitation(PhysicianInvitation physicianInvitation);

        /// <summary>
        /// Invitations are fetched by Guid; InsertPhysicianInvitation and
        /// ConfirmPhysicianInvitation take the whole invitation object.
        /// </summary>
        PhysicianInvitation GetPhysicianInvitation(Guid invitationGuid);

        int GetClinicianIDByUser(string username);

        Physician GetPhysician(int physicianID);

        IList<Physician> GetPhysicians(int companyId);

        /// <summary>
        /// userProfile is passed by ref, so the method can replace the caller's profile object. The
        /// roles here are the EDI EncoreRoleType, which is a different type from the EncoreRoleType
        /// used by GetUserRoles and GetUsersByRole.
        /// </summary>
        void AddUser(Person user, ref UserPersonProfile userProfile, string password, List<Encore.EDI.DataContainers.EncoreRoleType> userRoles, bool active, string externalID);

        string GetUniqueUsername(string username);

        int GetPasswordExpirationDays(string username);

        bool IsUserExternalIDUnique(string externalID, int companyId);

        /// <summary>
        /// Returns the Guid, int ID and username for one external ID within one company through
        /// three out parameters; IsUserExternalIDUnique takes the same pair of keys.
        /// </summary>
        void GetUserMappingByExternalID(string externalID, int companyID, out Guid userGuid, out int userID, out string userName);

        bool UpdateUsersOffice(int newOfficeID, List<int> userIDs);

        IList<PatientGroup> GetPatientGroupsByCompany(int companyID);

        IList<PatientGroup> GetPatientGroupsAssignedToUser(int companyID, int userID);

        bool UpdatePatientGroupAssignedToUser(int companyID, int userID, IList<int> groupIDs);
    }
}
