/*
 * Reads and writes users, persons, roles, physicians, invitations, preferences and patient groups
 * by calling named stored procedures through the DBEncore member. Each method creates a command
 * wrapper, adds input and output parameters, runs it, and maps reader rows, table rows or output
 * values into data containers. Almost every catch block rethrows as DataAccessException;
 * UpdateUsersOffice and UpdatePatientGroupAssignedToUser instead log and return false.
 * CreateUserPerson, UpdateUserPerson and AddUser open a transaction, run the main write, then call
 * SetPersonRoles, which deletes and re-adds every role, before committing. Both GetProfile
 * overloads, and every search that yields profiles, go through GetUserProfile, which then calls
 * GetUserRoles and, for physicians, a further profile query.
 */
#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

using Encore.Exception;

using Encore.Logger;

using Encore.DAL.Publisher.Events;
using Encore.DAL.SQLServer.Entity;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using System.Security.Cryptography;

#endregion

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Provides functionality to save/retrieve User data from DataStore.
    /// </summary>
    public class UserDataAccess : DALBase, Interface.IUserDataAccess, Interface.ProductSupport.IProductSupportUserDataAccess
    {
        #region Converters

        /// <summary>
        /// Turns each integer ID into its decimal text. UpdateUsersOffice uses this converter only
        /// inside its catch block, to build the comma-joined list of user IDs that goes into the
        /// error log.
        /// </summary>
        private static Converter<int, string> ConvertIntIdToString = new Converter<int, string>( (int x) => { return x.ToString(); } );
        /// <summary>
        /// Same conversion as the converter above. UpdateUsersOffice uses it on its normal path to
        /// feed the ID strings to Utility.GetTableFromStringsIDS; for example [12, 7] becomes
        /// ["12", "7"].
        /// </summary>
        private static Converter<int, string> ConvertIntToString = new Converter<int, string>( (int x) => { return x.ToString(); } );

        #endregion Converters

        #region Public Methods

        /// <summary>
        /// Parameterless constructor. The methods below read DBEncore, Username and CompanyID from
        /// the base class, not from state set here.
        /// </summary>
        public UserDataAccess()
        {
        }

        #region ECP/PCM Support Methods
        /// <summary>
        /// Links or unlinks a physician for the named user with a single non-query. Nothing is read
        /// back, so success is known only because no exception was raised.
        /// </summary>
        public void AuthorizePhysician( string username, int physicianID, bool authorize )
        {
            try
            {
                // The flag selects the procedure instead of being sent as a parameter, so both
                // procedures are called with exactly the @Username and @UserID pair added below.
                string sproc = authorize ? "AuthorizePhysician" : "UnauthorizePhysician";
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( sproc ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", System.Data.SqlDbType.NVarChar, username );
                    sqlCommand.AddInParameter( "@UserID", System.Data.SqlDbType.Int, physicianID );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including a missing procedure, surfaces as DataAccessException with
                // the original as its inner exception. The message names only the username, not
                // the physician ID.
                throw new Encore.Exception.DataAccessException( "Could not authorize/unauthorize physician with user " + username, ex );
            }
        }

        /// <summary>
        /// Returns one Physician per row that the filter procedure yields for the instance
        /// Username, in the procedure's row order. No rows give an empty list, not null.
        /// </summary>
        public IList<Physician> GetPhysiciansByFilter( Encore.DataContainers.PhysicianSearchType searchType, string searchText )
        {
            //Declarations
            IList<Physician> physicians = new List<Physician>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPhysiciansByFilter" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", System.Data.SqlDbType.NVarChar, this.Username );
                    // The enum goes as its member name text, so renaming a PhysicianSearchType
                    // member changes the filter string the procedure receives.
                    sqlCommand.AddInParameter( "@FilterType", System.Data.SqlDbType.NVarChar, searchType.ToString() );
                    sqlCommand.AddInParameter( "@Value", System.Data.SqlDbType.NVarChar, searchText );

                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            //Create physician profile
                            Person personRec = new Person();
                            personRec.Id = dr["PhysicianID"].GetSafeInt();
                            personRec.FirstName = dr["FirstName"].GetSafeString();
                            personRec.LastName = dr["LastName"].GetSafeString();
                            // Registration is set through SetRegistrationStatus before the Person
                            // is wrapped in a Physician below.
                            personRec.SetRegistrationStatus( dr["Registered"].GetSafeBoolean() );

                            // The person's own Address is filled from the Office* columns, so each
                            // returned physician carries the office address.
                            personRec.Address.Street1 = dr["OfficeAddress1"].GetSafeString();
                            personRec.Address.Street2 = dr["OfficeAddress2"].GetSafeString();
                            personRec.Address.City = dr["OfficeCity"].GetSafeString();
                            personRec.Address.State = dr["OfficeState"].GetSafeString();
                            personRec.Address.PostalCode = dr["OfficePostalCode"].GetSafeString();
                            personRec.Address.Country = dr["OfficeCountry"].GetSafeString();

                            // Work phone and fax are added as two contact entries on every row,
                            // whatever their column values are.
                            personRec.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Work, dr["OfficeWorkPhone"].GetSafeString() ) );
                            personRec.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.FAX, dr["OfficeFax"].GetSafeString() ) );
                            // The Physician is built only after the Person is complete. The
                            // company GUID and name are then written through the nested
                            // GroupPractice.ParentCompany objects.
                            Physician phy = new Physician( personRec );
                            phy.UniquePhysicianId = dr["UPIN"].GetSafeString();
                            phy.GroupPractice.ParentCompany.Guid = dr[ "CompanyGuid" ].GetSafeGuid();
                            phy.GroupPractice.ParentCompany.Name = dr[ "CompanyName" ].GetSafeString();

                            physicians.Add( phy );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve physician list", ex );
            }
            finally
            {
                // Runs on success and on failure. By this point the reader's using block has
                // already closed the reader.
                DBEncore.Disconnect();
            }
            return physicians;
        }

        /// <summary>
        /// Lists the physicians linked to the given user, the read side of AuthorizePhysician.
        /// Unlike GetPhysiciansByFilter, it sends the target username rather than the instance
        /// Username. It reads plain Address1, City, State and PostalCode columns and no company
        /// data.
        /// </summary>
        public System.Collections.Generic.IList<Encore.DataContainers.People.Physician> GetAuthorizedPhysicians( string username )
        {
            IList<Physician> physicians = new System.Collections.Generic.List<Encore.DataContainers.People.Physician>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetAuthorizedPhysicians" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", System.Data.SqlDbType.NVarChar, username );

                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            //Create physician profile
                            Person personRec = new Person();
                            personRec.Id = dr[ "PhysicianID" ].GetSafeInt();
                            personRec.FirstName = dr[ "FirstName" ].GetSafeString();
                            personRec.LastName = dr[ "LastName" ].GetSafeString();
                            personRec.SetRegistrationStatus( dr[ "Registered" ].GetSafeBoolean() );

                            // Address2 and Country are not read here, so those fields keep
                            // whatever the Person constructor gave them.
                            personRec.Address.Street1 = dr[ "Address1" ].GetSafeString();
                            personRec.Address.City = dr[ "City" ].GetSafeString();
                            personRec.Address.State = dr[ "State" ].GetSafeString();
                            personRec.Address.PostalCode = dr[ "PostalCode" ].GetSafeString();
                            personRec.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Work, dr[ "WorkPhone" ].GetSafeString() ) );
                            personRec.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.FAX, dr[ "Fax" ].GetSafeString() ) );
                            Physician phy = new Physician( personRec );
                            phy.UniquePhysicianId = dr[ "UPIN" ].GetSafeString();

                            physicians.Add( phy );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve authorized physician list", ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return physicians;
        }

        #endregion

        /// <summary>
        /// checks if userName already exists in the database
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool UserExists( string username )
        {
            bool exists = false;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserIdByName" ) )
                {
                    //add parameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@name", SqlDbType.NVarChar, username );
                    // @userId and @CompanyId are both declared as outputs, but only the user ID is
                    // read back to decide existence; the company value is ignored.
                    sqlCommand.AddOutParameter( "@userId", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@CompanyId", SqlDbType.Int, sizeof( int ) );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //If user id is greater than zero and not null this means that a row was selected
                    exists = Utility.GetSafeInt( sqlCommand.GetParameterValue( "userId" ) ) > 0;
                }
            }
            catch (System.Exception ex)
            {
                // A database failure is not reported as false. It becomes a DataAccessException,
                // so callers can tell an absent user from an unanswered query.
                throw new Encore.Exception.DataAccessException( "Could not retrieve existence status for user " + username, ex );
            }
            return exists;
        }

        /// <summary>
        /// Builds one UserPersonProfile per row for users who hold the given role. Each profile
        /// carries name, ID, registration, office and the Deleted flag, but its Person gets no role
        /// objects, unlike in GetAllUsers.
        /// </summary>
        public IList<UserPersonProfile> GetUsersByRole( EncoreRoleType roleType )
        {
            IList<UserPersonProfile> users = new List<UserPersonProfile>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUsersByRole" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    // The container role enum is translated to a database role ID here.
                    // GetUserRoles and GetAllUsers apply the reverse mapping, mapDAtoEAUserRoles,
                    // when reading.
                    sqlCommand.AddInParameter( "@roleID", SqlDbType.Int, Encore.DataContainers.People.DAToEncoreUserRoleMappingUtility.mapEAtoDAUserRoles( roleType ) );

                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            Person personRec = new Person();
                            personRec.FirstName = dr[ "FirstName" ].GetSafeString();
                            personRec.LastName = dr[ "LastName" ].GetSafeString();
                            personRec.Id = dr[ "UserID" ].GetSafeInt();
                            personRec.SetRegistrationStatus( dr[ "Registered" ].GetSafeBoolean() );
                            // The office is built from its type ID, cast straight to OfficeTypes,
                            // plus its name. A C# enum cast does not check that the number is a
                            // defined member.
                            personRec.PersonsOffice = new Encore.DataContainers.BusinessUnits.Office( (OfficeTypes)dr[ "OfficeTypeId" ].GetSafeInt(), dr[ "OfficeName" ].GetSafeString() );
                            UserPersonProfile userProfile = new UserPersonProfile( dr[ "UserName" ].GetSafeString(), personRec );
                            // Inactive mirrors the Deleted column, the column that
                            // UpdateUserPerson and CreateUserPerson fill from Status == Inactive.
                            userProfile.Inactive = dr[ "Deleted" ].GetSafeBoolean();

                            //Add it to the return collection
                            users.Add( userProfile );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve users for role " + roleType.ToString(), ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return users;
        }



        /// <summary>
        /// Returns one page of clinician rows and sets pageCount to the total number of pages.
        /// Filtering, paging and sorting all happen in the procedure, which receives page, page
        /// size, sort column and direction exactly as passed, with no checks here.
        /// </summary>
        public IList<ClinicianSearchResult> GetClinicianSearchResults( string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount )
        {
            IList<ClinicianSearchResult> results = new List<ClinicianSearchResult>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetClinicianSearchResults" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );

                    sqlCommand.AddInParameter( "@FilterValue", SqlDbType.NVarChar, filterValue );
                    sqlCommand.AddInParameter( "@Page", SqlDbType.Int, page );
                    sqlCommand.AddInParameter( "@ResultsPerPage", SqlDbType.Int, resultsPerPage );
                    // Sort column and direction are sent as parameter values, not spliced into SQL
                    // text here. Which values the procedure accepts is up to it.
                    sqlCommand.AddInParameter( "@OrderBy", SqlDbType.NVarChar, orderBy );
                    sqlCommand.AddInParameter( "@SortOrder", SqlDbType.NVarChar, sortOrder );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@PageCount", SqlDbType.Int, sizeof( int ) );

                    //Execute 
                    using ( DataTable result = DBEncore.GetDataTable( sqlCommand ) )
                    {
                        // GetDataTable has already pulled the whole result into memory. ADO.NET
                        // fills output parameters only after a result set is consumed, so
                        // @PageCount can be read after this loop.
                        foreach ( DataRow dr in result.Rows )
                        {
                            ClinicianSearchResult clinicianResult = new ClinicianSearchResult();
                            clinicianResult.FirstName = dr[ "FirstName" ].GetSafeString();
                            clinicianResult.LastName = dr[ "LastName" ].GetSafeString();
                            clinicianResult.ID = dr[ "UserID" ].GetSafeInt();
                            clinicianResult.IsRegistered = dr[ "Registered" ].GetSafeBoolean();
                            clinicianResult.OfficeName = dr[ "OfficeName" ].GetSafeString();
                            clinicianResult.UserName = dr[ "UserName" ].GetSafeString();
                            clinicianResult.InActive = dr[ "Deleted" ].GetSafeBoolean();
                            results.Add( clinicianResult );
                        }
                    }

                    //return select back to calling method
                    pageCount = sqlCommand.GetParameterValue( "PageCount" ).GetSafeInt();
                }
            }
            catch (System.Exception ex)
            {
                // pageCount stays unassigned only on this path, where the method exits by throwing
                // anyway.
                throw new Encore.Exception.DataAccessException( "Could not retrieve clinician search result", ex );
            }
            return results;
        }

        public bool UpdateUserPerson( string originalUserName, UserPersonProfile profile, bool recordPassword, byte[] recordPasswordHash )
        {
            bool passed = false;
            try
            {
                // The transaction begins before the command is built, so the update and the later
                // SetPersonRoles writes share it.
                DBEncore.BeginTransaction();
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "UpdateUserFromProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    // The old name finds the row and the new name carries any rename, so a rename
                    // and the other edits happen in the same call.
                    sqlCommand.AddInParameter( "@OldUsername", SqlDbType.NVarChar, originalUserName );
                    sqlCommand.AddInParameter( "@NewUsername", SqlDbType.NVarChar, profile.Username );
                    // The password parameter is added only on request. When the password should
                    // stay unchanged, the procedure gets no @password parameter at all, rather
                    // than a null one.
                    if ( recordPassword )
                    {
                        sqlCommand.AddInParameter( "@password", SqlDbType.VarBinary, recordPasswordHash );
                    }
                    sqlCommand.AddInParameter( "@FirstName", SqlDbType.NVarChar, profile.WhoAmI.FirstName );
                    sqlCommand.AddInParameter( "@LastName", SqlDbType.NVarChar, profile.WhoAmI.LastName );
                    sqlCommand.AddInParameter( "@Title", SqlDbType.NVarChar, profile.WhoAmI.Title );
                    // Email is looked up by contact type in the person's contact list; there is no
                    // dedicated email property.
                    sqlCommand.AddInParameter( "@Email", SqlDbType.NVarChar, profile.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.Email ) );
                    sqlCommand.AddInParameter( "@OfficeId", SqlDbType.Int, profile.WhoAmI.PersonsOffice.Id );
                    // Deleted and Locked are sent as TinyInt 1 or 0 here, while CreateUserPerson
                    // sends the same flags as Bit.
                    sqlCommand.AddInParameter( "@Deleted", SqlDbType.TinyInt, profile.Status == UserStatus.Inactive ? 1 : 0 );
                    sqlCommand.AddInParameter( "@Locked", SqlDbType.TinyInt, profile.Locked ? 1 : 0 );
                    sqlCommand.AddInParameter( "@PatientAccessFilter", SqlDbType.Int, profile.PatientAccessFilter );
                    sqlCommand.AddInParameter( "@ExternalID", SqlDbType.NVarChar, profile.ExternalId );

                    // User-defined field values are appended as extra parameters by
                    // EntityDataAccess, after the fixed inputs and before the output.
                    EntityDataAccess.AddUDFParamToCommand( sqlCommand, profile.UserDefinedFields );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@UserUpdated", SqlDbType.TinyInt, 1 );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    passed = Utility.GetSafeInt( sqlCommand.GetParameterValue( "UserUpdated" ) ) == 1;
                }

                // Roles are rewritten only after the main update reports success, so a rejected
                // update leaves the stored roles as they were.
                if ( passed )
                {
                    // SetPersonRoles deletes every stored role and re-adds those in
                    // profile.WhoAmI.Roles, so the profile passed in must list every role the user
                    // should keep.
                    SetPersonRoles( profile );
                    DBEncore.CommitTransaction();
                }
                else
                {
                    // A result other than 1 is not an error: the method rolls back and returns
                    // false without throwing.
                    DBEncore.RollbackTransaction();
                }
            }
            catch (System.Exception ex)
            {
                // Rolls back before wrapping and rethrowing, so the failed work is not left
                // pending on DBEncore.
                DBEncore.RollbackTransaction();
                throw new Encore.Exception.DataAccessException( "Could not update user " + originalUserName, ex );
            }

            return passed;
        }

        /// <summary>
        /// Stores one preference value for a user. The value is sent as SqlDbType.Variant, so
        /// values of different types go through the same parameter, and GetUserPreferences returns
        /// them as plain objects.
        /// </summary>
        public void UpdateUserPreference( int userId, int preferenceId, object preferenceValue )
        {
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "UpdateUserPreference" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@UserID", SqlDbType.Int, userId );
                    // The preference ID parameter is SmallInt although the argument is an int, so
                    // callers must keep IDs within -32768 to 32767.
                    sqlCommand.AddInParameter( "@PreferenceID", SqlDbType.SmallInt, preferenceId );
                    sqlCommand.AddInParameter( "@Value", SqlDbType.Variant, preferenceValue );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not update user preference for userid: " + userId, ex );
            }
        }

        public void DeleteUser( string username )
        {
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "DeleteUserByName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@name", SqlDbType.NVarChar, username );
                    // Both the target (@name) and the instance Username are sent. Whether the user
                    // row is removed or only flagged is decided by the procedure.
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not delete user " + username, ex );
            }
        }

        /// <summary>
        /// Returns one UserPersonProfile per user, holding all of that user's roles, although the
        /// procedure returns one row per user-role pair. Consecutive rows with the same UserID are
        /// folded into the profile built from the first of them.
        /// </summary>
        public IList<UserPersonProfile> GetAllUsers( UserStatus userStatus )
        {
            IList<UserPersonProfile> users = new List<UserPersonProfile>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetAllUsers" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    // The status filter goes as the enum member name text.
                    sqlCommand.AddInParameter( "@Status", SqlDbType.NVarChar, userStatus.ToString() );

                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        // Starting both IDs at -1 makes the first row always open a new profile,
                        // as long as no real user ID is -1.
                        int currentUserID = -1;
                        int prevUserID = -1;
                        UserPersonProfile user = null;
                        while ( dr.Read() )
                        {
                            currentUserID = (int)dr[ "UserID" ].GetSafeInt();
                            EncoreRoleType roleType = DAToEncoreUserRoleMappingUtility.mapDAtoEAUserRoles( (int)dr[ "RoleID" ].GetSafeInt() );
                            // Example: rows (5, role A), (5, role B), (9, role A) give two
                            // profiles, user 5 with two roles and user 9 with one. Folding only
                            // merges adjacent rows, so a user whose rows are not contiguous
                            // appears as several profiles.
                            if ( currentUserID == prevUserID )
                            {
                                // user is never null here, because a match with prevUserID can
                                // only follow a row that created a profile.
                                user.WhoAmI.Add( EncorePersonRole.Factory( roleType, user.WhoAmI ) );
                            }
                            else
                            {
                                // Name, registration, Deleted and Username come from each user's
                                // first row. Later rows for the same user contribute only their
                                // role.
                                Person userPerson = new Person( dr[ "FirstName" ].GetSafeString(), dr[ "LastName" ].GetSafeString() );
                                userPerson.SetRegistrationStatus( dr[ "Registered" ].GetSafeBoolean() );
                                userPerson.Id = currentUserID;
                                userPerson.Add( EncorePersonRole.Factory( roleType, userPerson ) );
                                user = new UserPersonProfile( dr[ "Username" ].GetSafeString(), userPerson );
                                user.Inactive = dr[ "Deleted" ].GetSafeBoolean();

                                users.Add( user );
                            }

                            prevUserID = currentUserID;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve all users", ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return users;
        }

        /// <summary>
        /// Same row folding as GetAllUsers, narrowed by office and role; either filter can be left
        /// open.
        /// </summary>
        public IList<UserPersonProfile> GetUsersByOfficeAndRole( int officeID, EncoreRoleType roleType )
        {
            IList<UserPersonProfile> users = new List<UserPersonProfile>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUsersByOfficeAndRole" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );

                    // -1 is the sentinel for any office and goes as SQL NULL. Every other value,
                    // including 0, is sent as given.
                    if ( officeID == -1 )
                    {
                        sqlCommand.AddInParameter( "@OfficeID", SqlDbType.Int, DBNull.Value );
                    }
                    else
                    {
                        sqlCommand.AddInParameter( "@OfficeID", SqlDbType.Int, officeID );
                    }
                    // EncoreRoleType.None likewise sends NULL for the role. This parameter is
                    // TinyInt, while GetUsersByRole sends the mapped role as Int.
                    if ( roleType == EncoreRoleType.None )
                    {
                        sqlCommand.AddInParameter( "@RoleID", SqlDbType.TinyInt, DBNull.Value );
                    }
                    else
                    {
                        sqlCommand.AddInParameter( "@RoleID", SqlDbType.TinyInt, Encore.DataContainers.People.DAToEncoreUserRoleMappingUtility.mapEAtoDAUserRoles( roleType ) );
                    }

                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        int currentUserID = -1;
                        int prevUserID = -1;
                        UserPersonProfile user = null;
                        while ( dr.Read() )
                        {
                            currentUserID = (int)dr[ "UserID" ].GetSafeInt();
                            // The per-row role uses its own variable, roleTypeEA, so the roleType
                            // argument used in the filter is never overwritten.
                            EncoreRoleType roleTypeEA = DAToEncoreUserRoleMappingUtility.mapDAtoEAUserRoles( (int)dr[ "RoleID" ].GetSafeInt() );
                            if ( currentUserID == prevUserID )
                            {
                                user.WhoAmI.Add( EncorePersonRole.Factory( roleTypeEA, user.WhoAmI ) );
                            }
                            else
                            {
                                Person userPerson = new Person( dr[ "FirstName" ].GetSafeString(), dr[ "LastName" ].GetSafeString() );
                                userPerson.SetRegistrationStatus( dr[ "Registered" ].GetSafeBoolean() );
                                userPerson.Id = currentUserID;
                                userPerson.Add( EncorePersonRole.Factory( roleTypeEA, userPerson ) );
                                user = new UserPersonProfile( dr[ "Username" ].GetSafeString(), userPerson );
                                user.Inactive = dr[ "Deleted" ].GetSafeBoolean();
                                users.Add( user );
                            }

                            prevUserID = currentUserID;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // This message text is identical to the one in GetAllUsers, so only the stack
                // trace tells the two apart.
                throw new Encore.Exception.DataAccessException( "Could not retrieve all users", ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return users;
        }

        /// <summary>
        /// Returns only usernames, one per row, in procedure order. No profile objects are built,
        /// so this is much lighter than GetAllUsers.
        /// </summary>
        public IList<string> GetUsersByStatus( UserStatus status )
        {
            IList<string> users = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUsersByStatus" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@Filter", SqlDbType.NVarChar, status.ToString() );
                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            users.Add( dr[ "Username" ].GetSafeString() );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve all users", ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return users;
        }

        /// <summary>
        /// Replaces a person's stored role set with the roles on the profile: it removes all roles,
        /// then adds each listed role, and for a physician role writes the physician fields first.
        /// It opens its own transaction on DBEncore and, on any failure, rolls back before
        /// rethrowing as DataAccessException.
        /// </summary>
        public void SetPersonRoles( UserPersonProfile userPerson )
        {
            try
            {
                DBEncore.BeginTransaction();
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "RemovePersonRoles" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@PersonID", SqlDbType.Int, userPerson.WhoAmI.Id );
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    DBEncore.ExecuteNonQuery( sqlCommand );
                }

                // An empty Roles list leaves the person with no stored roles once this method
                // finishes.
                foreach ( EncorePersonRole role in userPerson.WhoAmI.Roles )
                {
                    if ( role.RoleType == EncoreRoleType.Physician )
                    {
                        // AddPhysicianProfileToPerson takes specialty, UPIN, affiliation and
                        // registration from this role object, converted with 'as Physician'.
                        AddPhysicianProfileToPerson( role as Physician );
                    }
                    // Each role adds one link row keyed by its AssociatedPerson, not by the
                    // profile directly.
                    AddPersonToRole( role );
                }
                DBEncore.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                DBEncore.RollbackTransaction();
                throw new Encore.Exception.DataAccessException( "Could not set person roles", ex );
            }
        }

        /// <summary>
        /// Writes the physician fields held on a Physician role for the role's associated person.
        /// It is called only from SetPersonRoles, inside that method's transaction and before the
        /// role link itself is added.
        /// </summary>
        private void AddPhysicianProfileToPerson( Physician phy )
        {
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "UpdatePhysicianProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@PersonID", SqlDbType.Int, phy.AssociatedPerson.Id );
                    // The specialty enum is sent as its underlying integer value.
                    sqlCommand.AddInParameter( "@SpecialtyID", SqlDbType.Int, phy.PhysicianSpecialtyID );
                    sqlCommand.AddInParameter( "@UPIN", SqlDbType.NVarChar, phy.UniquePhysicianId );
                    sqlCommand.AddInParameter( "@HospitalAffiliation", SqlDbType.NVarChar, phy.HospitalAffiliation );
                    sqlCommand.AddInParameter( "@Registered", SqlDbType.Bit, phy.IsRegistered );
                    DBEncore.ExecuteNonQuery( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                // The message reads the associated person ID again here, inside the catch block.
                string errorMsg = String.Format( "Could not add physician to person {0}", phy.AssociatedPerson.Id );
                throw new Encore.Exception.DataAccessException( errorMsg, ex );
            }
        }

        /// <summary>
        /// Adds one person-role link, translating the role enum to the database ID with
        /// mapEAtoDAUserRoles. The person is taken from role.AssociatedPerson, so that must point
        /// at a person whose Id is already set.
        /// </summary>
        private void AddPersonToRole( EncorePersonRole role )
        {
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "AddPersonToRole" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@PersonID", SqlDbType.Int, role.AssociatedPerson.Id );
                    sqlCommand.AddInParameter( "@roleId", SqlDbType.Int, DAToEncoreUserRoleMappingUtility.mapEAtoDAUserRoles( role.RoleType ) );

                    DBEncore.ExecuteNonQuery( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                string errorMsg = String.Format( "Could not add person {0} to role {1}", role.AssociatedPerson.Id, role.RoleType.ToString() );
                throw new Encore.Exception.DataAccessException( errorMsg, ex );
            }
        }

        public bool CreateUserPerson( UserPersonProfile profile, int pwdExpirationOffset )
        {
            bool passed = false;
            try
            {
                DBEncore.BeginTransaction();
                byte[] hashedPWD;
                // Hashes profile.Password with SHA-1 over its ASCII bytes, which gives a 20-byte
                // digest. CreatePhysicianFromProfile and AddUser hash the same way, so all three
                // must change together.
                using ( SHA1 sha = SHA1.Create() )
                {
                    hashedPWD = sha.ComputeHash( Encoding.ASCII.GetBytes( profile.Password ) );
                }
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "InsertUserFromProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@NewUsername", SqlDbType.NVarChar, profile.Username );
                    // Sent as Binary here, while the other insert paths send the same 20-byte hash
                    // as VarBinary.
                    sqlCommand.AddInParameter( "@password", SqlDbType.Binary, hashedPWD );
                    sqlCommand.AddInParameter( "@FirstName", SqlDbType.NVarChar, profile.WhoAmI.FirstName );
                    sqlCommand.AddInParameter( "@LastName", SqlDbType.NVarChar, profile.WhoAmI.LastName );
                    sqlCommand.AddInParameter( "@Title", SqlDbType.NVarChar, profile.WhoAmI.Title );
                    sqlCommand.AddInParameter( "@Email", SqlDbType.NVarChar, profile.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.Email ) );
                    sqlCommand.AddInParameter( "@OfficeID", SqlDbType.Int, profile.WhoAmI.PersonsOffice.Id );
                    // Bit flags: a Status of Inactive sets Deleted to true, and Locked goes as-is.
                    sqlCommand.AddInParameter( "@Deleted", SqlDbType.Bit, profile.Status == UserStatus.Inactive );
                    sqlCommand.AddInParameter( "@Locked", SqlDbType.Bit, profile.Locked );
                    // The new user is placed in the instance's CompanyID, not in a company taken
                    // from the profile.
                    sqlCommand.AddInParameter( "@companyID", SqlDbType.Int, this.CompanyID );
                    sqlCommand.AddInParameter( "@PatientAccessFilter", SqlDbType.Int, profile.PatientAccessFilter );
                    sqlCommand.AddInParameter( "@ExternalID", SqlDbType.NVarChar, profile.ExternalId );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@userExists", SqlDbType.TinyInt, 1 );
                    sqlCommand.AddOutParameter( "@PersonID", SqlDbType.Int, sizeof( int ) );

                    // UDF parameters are added here, after the outputs; in UpdateUserPerson they
                    // come before the output.
                    EntityDataAccess.AddUDFParamToCommand( sqlCommand, profile.UserDefinedFields );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    passed = Utility.GetSafeInt( sqlCommand.GetParameterValue( "userExists" ) ) == 0;
                    // The person ID is copied even when passed is false, so after a rejected
                    // insert WhoAmI.Id holds what the procedure returned, not the caller's
                    // original value.
                    profile.WhoAmI.Id = Utility.GetSafeInt( sqlCommand.GetParameterValue( "PersonID" ) );
                }

                if ( passed )
                {
                    // Needs the freshly assigned WhoAmI.Id, because SetPersonRoles removes and
                    // adds role rows by person ID.
                    SetPersonRoles( profile );
                    DBEncore.CommitTransaction();
                }
                else
                {
                    DBEncore.RollbackTransaction();
                }
            }
            catch (System.Exception ex)
            {
                DBEncore.RollbackTransaction();
                // The message uses profile.Username, the name being created, not the instance
                // Username.
                throw new Encore.Exception.DataAccessException( "Could not create user " + profile.Username, ex );
            }

            return passed;
        }

        /// <summary>
        /// Runs GetPassword and casts the scalar result to byte[]. Any non-binary result makes the
        /// cast throw, and that is reported as DataAccessException.
        /// </summary>
        public byte[] GetPasswordHash( string username )
        {
            byte[] hash = null;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPassword" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, username );
                    //Execute 
                    hash = (byte[])DBEncore.ExecuteScalar( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not get password hash", ex );
            }
            return hash;
        }

        /// <summary>
        /// Lists a user's roles, mapped back from database role IDs with mapDAtoEAUserRoles, in
        /// procedure row order; duplicates are kept as returned. GetUserProfile reaches this
        /// through SetPersonProfileRoles.
        /// </summary>
        public IList<EncoreRoleType> GetUserRoles( string username )
        {
            //Declarations
            IList<EncoreRoleType> roles = new List<EncoreRoleType>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetRolesByName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, username );
                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            roles.Add( DAToEncoreUserRoleMappingUtility.mapDAtoEAUserRoles( dr[ "RoleID" ].GetSafeInt() ) );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve roles for user " + username, ex );
            }
            finally
            {
                // When this is reached from GetUserProfile, Disconnect runs while that method is
                // still inside its DataTable using block; its table has already been filled by
                // then.
                DBEncore.Disconnect();
            }

            return roles;
        }

        /// <summary>
        /// Loads the authentication identity for a user ID from output parameters, then adds office
        /// ID and office country from a second procedure. An empty or null username output means no
        /// such user, and the method returns null.
        /// </summary>
        public EncoreIdentity GetIdentity( int userId )
        {
            EncoreIdentity encoreIdentity = null;

            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserIdentityById" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@UserID", SqlDbType.Int, userId );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@Username", SqlDbType.NVarChar, 50 );
                    // Password output is capped at 64 bytes, which holds the 20-byte SHA-1 hashes
                    // this class writes.
                    sqlCommand.AddOutParameter( "@Password", SqlDbType.VarBinary, 64 );
                    sqlCommand.AddOutParameter( "@CompanyID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@CompanyTypeID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@OfficeTypeID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@PatientAccessFilter", SqlDbType.Int, sizeof( int ) );
                    // Size 16 is the byte length of a uniqueidentifier.
                    sqlCommand.AddOutParameter( "@PersonGUID", SqlDbType.UniqueIdentifier, 16 );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    string username = sqlCommand.GetParameterValue( "Username" ).ToString();

                    //If username is null or empty, then the user doesn't exist
                    if ( !String.IsNullOrEmpty( username ) )
                    {
                        //return select back to calling method
                        byte[] password = (byte[])sqlCommand.GetParameterValue( "Password" );
                        // Company, company type, office type and patient filter come back as ints
                        // that are cast to their enums below without range checks.
                        int companyId = sqlCommand.GetParameterValue( "CompanyID" ).GetSafeInt();
                        int companyTypeId = sqlCommand.GetParameterValue( "CompanyTypeID" ).GetSafeInt();
                        int officeTypeId = sqlCommand.GetParameterValue( "OfficeTypeID" ).GetSafeInt();
                        int patientAccessFilter = sqlCommand.GetParameterValue( "PatientAccessFilter" ).GetSafeInt();
                        Guid personGuid = sqlCommand.GetParameterValue( "PersonGUID" ).GetSafeGuid();

                        // The identity is created from username and hash; the remaining fields are
                        // then filled in.
                        encoreIdentity = new EncoreIdentity( username, password );
                        encoreIdentity.UserId = userId;
                        encoreIdentity.CompanyId = companyId;
                        encoreIdentity.CompanyType = (CompanyTypes)companyTypeId;
                        encoreIdentity.OfficeType = (OfficeTypes)officeTypeId;
                        encoreIdentity.PatientAccessFilter = (PatientAccessFilter)patientAccessFilter;
                        encoreIdentity.PersonGuid = personGuid;
                        // This second query runs only for an existing user. It is keyed by the
                        // username just returned, sent as VarChar rather than NVarChar.
                        using ( ISqlCommandWrapper sqlCommand1 = DBEncore.CreateCommand( "GetOfficeByUser" ) )
                        {
                            sqlCommand1.AddInParameter( "@Username", SqlDbType.VarChar, username );
                            using ( DataTable dt = DBEncore.GetDataTable( sqlCommand1 ) )
                            {
                                // With no office row, OfficeId and OfficeCountry keep their
                                // EncoreIdentity defaults; with several rows only the first is
                                // used.
                                if ( dt.Rows.Count > 0 )
                                {
                                    DataRow row = dt.Rows[ 0 ];
                                    encoreIdentity.OfficeId = row[ "OfficeID" ].GetSafeInt();
                                    // The raw column value is passed to GetDefaultCountry, so that
                                    // method decides how an empty country is converted.
                                    encoreIdentity.OfficeCountry = LocalizationFormatUtilities.GetDefaultCountry( row[ "Country" ] );
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message carries the user ID; the inner exception carries the cause.
                throw new Encore.Exception.DataAccessException( "Could not determine identity for ID: " + userId, ex );
            }
            return encoreIdentity;
        }

        /// <summary>
        /// Reads a user's preferences into a dictionary keyed by preference ID. Values are left as
        /// the raw reader objects that UpdateUserPreference stored as Variant.
        /// </summary>
        public IDictionary<int, object> GetUserPreferences( int userId )
        {
            IDictionary<int, object> userPreferences = new Dictionary<int, object>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserPreferences" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@UserID", SqlDbType.Int, userId );
                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            int preferenceId = dr[ "PreferenceID" ].GetSafeInt();
                            // The value is taken from the reader without any conversion.
                            object preferenceValue = dr[ "Value" ];
                            // When a preference ID repeats, the first row wins and later ones are
                            // dropped. For example, rows (3, 'a') and (3, 'b') leave {3: 'a'}.
                            if ( !userPreferences.Keys.Contains( preferenceId ) )
                            {
                                userPreferences.Add( preferenceId, preferenceValue );
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve preferences for userid: " + userId, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return userPreferences;
        }

        /// <summary>
        /// Name-based twin of GetIdentity(int): the username goes in and the user ID comes out, and
        /// the company country is also read. A user ID below 1 means no user and gives null.
        /// </summary>
        public EncoreIdentity GetIdentity( string username )
        {
            EncoreIdentity encoreIdentity = null;

            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserIdentityByName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, username );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@Password", SqlDbType.VarBinary, 64 );
                    sqlCommand.AddOutParameter( "@UserID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@CompanyID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@CompanyTypeID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@OfficeTypeID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@PatientAccessFilter", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@PersonGUID", SqlDbType.UniqueIdentifier, 16 );
                    // Declared as SmallInt with no explicit size.
                    sqlCommand.AddOutParameter( "@CompanyCountryID", SqlDbType.SmallInt );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    int userId = sqlCommand.GetParameterValue( "UserID" ).GetSafeInt();
                    //If userId is a valid number
                    if ( userId >= 1 )
                    {
                        // The same set of outputs is read as in the ID overload, then cast to
                        // their enums without checks.
                        byte[] password = (byte[])sqlCommand.GetParameterValue( "Password" );
                        int companyId = sqlCommand.GetParameterValue( "CompanyID" ).GetSafeInt();
                        int companyTypeId = sqlCommand.GetParameterValue( "CompanyTypeID" ).GetSafeInt();
                        int officeTypeId = sqlCommand.GetParameterValue( "OfficeTypeID" ).GetSafeInt();
                        int patientAccessFilter = sqlCommand.GetParameterValue( "PatientAccessFilter" ).GetSafeInt();
                        Guid personGuid = sqlCommand.GetParameterValue( "PersonGUID" ).GetSafeGuid();
                        // The identity keeps the caller's username text, not a value echoed by the
                        // database, so its spelling matches the input.
                        encoreIdentity = new EncoreIdentity( username, password );
                        encoreIdentity.UserId = userId;
                        encoreIdentity.CompanyId = companyId;
                        encoreIdentity.CompanyType = (CompanyTypes)companyTypeId;
                        encoreIdentity.OfficeType = (OfficeTypes)officeTypeId;
                        encoreIdentity.PatientAccessFilter = (PatientAccessFilter)patientAccessFilter;
                        encoreIdentity.PersonGuid = personGuid;
                        // This output is looked up with its '@' prefix, while the others in this
                        // method are looked up without it.
                        int countryId = sqlCommand.GetParameterValue( "@CompanyCountryID" ).GetSafeInt();
                        // Only defined Country members are assigned. An ID with no matching member
                        // leaves CompanyCountry at its default.
                        if ( Enum.IsDefined( typeof( DataContainers.Country ), countryId ) )
                        {
                            encoreIdentity.CompanyCountry = (Country)countryId;
                        }

                        // Same office lookup as in the ID overload; with no row, the office fields
                        // keep their defaults.
                        using ( ISqlCommandWrapper sqlCommand1 = DBEncore.CreateCommand( "GetOfficeByUser" ) )
                        {
                            sqlCommand1.AddInParameter( "@Username", SqlDbType.VarChar, username );
                            using ( DataTable dt = DBEncore.GetDataTable( sqlCommand1 ) )
                            {
                                if ( dt.Rows.Count > 0 )
                                {
                                    DataRow row = dt.Rows[ 0 ];
                                    encoreIdentity.OfficeId = row[ "OfficeID" ].GetSafeInt();
                                    encoreIdentity.OfficeCountry = LocalizationFormatUtilities.GetDefaultCountry( row[ "Country" ] );
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not determine identity for username: " + username, ex );
            }
            return encoreIdentity;
        }

        /// <summary>
        /// Returns a plain Person for a user ID from the same GetUserProfile procedure that
        /// GetProfile uses, or null when no row comes back. Unlike GetProfile, it loads no roles
        /// and builds no UserPersonProfile.
        /// </summary>
        public Person GetPersonByUserId( int userId )
        {
            Person person = null;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );                    
                    sqlCommand.AddInParameter( "@UserID", SqlDbType.Int, userId ); 
                    //Execute 
                    using ( DataTable dt = DBEncore.GetDataTable( sqlCommand ) )
                    {
                        if ( dt.Rows.Count > 0 )
                        {
                            DataRow dr = dt.Rows[ 0 ];
                            person = new Person();
                            // Only the first row is mapped; any further rows are ignored.
                            PopulatePerson( dr, person );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve person.", ex );
            }
            return person;
        }

        /// <summary>
        /// Copies identity, office, address and contact columns from one profile row onto an
        /// existing Person. The row must contain every column named here, because DataRow throws on
        /// an unknown column name. A new Office is created, so any office already on the Person is
        /// replaced.
        /// </summary>
        private void PopulatePerson( DataRow dr, Person person )
        {
            person.Id = dr[ "UserID" ].GetSafeInt();
            person.FirstName = dr[ "FirstName" ].GetSafeString();
            person.LastName = dr[ "LastName" ].GetSafeString();
            person.Title = dr[ "Title" ].GetSafeString();
            person.SetRegistrationStatus( dr[ "Registered" ].GetSafeBoolean() );

            Encore.DataContainers.BusinessUnits.Office office = new Encore.DataContainers.BusinessUnits.Office();
            office.Name = dr[ "OfficeName" ].GetSafeString();
            office.Id = dr[ "OfficeID" ].GetSafeInt();
            // ParentCompany and TimeZone are reached through the new Office without being created
            // here.
            office.ParentCompany.Id = dr[ "CompanyID" ].GetSafeInt();
            office.TimeZone.Id = dr[ "TimeZoneID" ].GetSafeInt();
            person.PersonsOffice = office;

            person.Address.Street1 = dr[ "Address1" ].GetSafeString();
            person.Address.Street2 = dr[ "Address2" ].GetSafeString();
            person.Address.City = dr[ "City" ].GetSafeString();
            person.Address.State = dr[ "State" ].GetSafeString();
            person.Address.PostalCode = dr[ "PostalCode" ].GetSafeString();
            person.Address.Country = dr[ "Country" ].GetSafeString();

            // Email, work phone and fax are appended in that order.
            person.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Email, dr[ "Email" ].GetSafeString() ) );
            person.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Work, dr[ "WorkPhone" ].GetSafeString() ) );
            person.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.FAX, dr[ "Fax" ].GetSafeString() ) );
        }

        public UserPersonProfile GetProfile( string username )
        {
            UserPersonProfile userPersonProfile;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, username );
                    userPersonProfile = GetUserProfile( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( String.Format( "Could not retrieve profile for username {0}", username ), ex );
            }
            return userPersonProfile;
        }

        public UserPersonProfile GetProfile( int userId )
        {
            UserPersonProfile userPersonProfile;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@UserID", SqlDbType.Int, userId );
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    userPersonProfile = GetUserProfile( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( String.Format( "Could not retrieve profile for user ID {0}", userId ), ex );
            }
            return userPersonProfile;
        }


        /// <summary>
        /// Shared loader for both GetProfile overloads. It runs the prepared command, maps the
        /// first row into a UserPersonProfile with person, office, address and contacts, then
        /// attaches roles. It executes the command but does not dispose it; the caller's using
        /// block does that.
        /// </summary>
        private UserPersonProfile GetUserProfile( ISqlCommandWrapper cmd )
        {
            UserPersonProfile userPersonProfile;
            try
            {
                using ( DataTable dt = DBEncore.GetDataTable( cmd ) )
                {
                    //Declarations
                    // the selected dataset is a single row profile
                    if ( dt.Rows.Count > 0 )
                    {
                        DataRow dr = dt.Rows[ 0 ];
                        Person userPerson = new Person( dr[ "FirstName" ].GetSafeString(), dr[ "LastName" ].GetSafeString() );
                        userPerson.Id = dr[ "UserID" ].GetSafeInt();
                        userPerson.SetRegistrationStatus( dr[ "Registered" ].GetSafeBoolean() );
                        userPersonProfile = new UserPersonProfile( dr[ "UserName" ].GetSafeString(), userPerson );
                        userPersonProfile.Inactive = dr[ "Deleted" ].GetSafeBoolean();
                        // The integer is cast straight to PatientAccessFilter, so values with no
                        // matching member pass through unchecked.
                        userPersonProfile.PatientAccessFilter = (PatientAccessFilter)dr[ "PatientAccessFilter" ].GetSafeInt();

                        userPersonProfile.Locked = dr[ "Locked" ].GetSafeBoolean();
                        userPersonProfile.ExternalId = dr[ "ExternalID" ].GetSafeString();
                        userPersonProfile.WhoAmI.GUID = dr[ "PersonGUID" ].GetSafeGuid();
                        userPersonProfile.WhoAmI.Title = dr[ "Title" ].GetSafeString();

                        // Enum.Parse on numeric text gives the same result as a cast: "2" becomes
                        // (OfficeTypes)2 even if no member has that value. It throws only if the
                        // text is not a valid number.
                        OfficeTypes officeTypeId = (OfficeTypes)Enum.Parse( typeof( OfficeTypes ), dr[ "OfficeTypeID" ].GetSafeInt().ToString() );
                        // The office is created from its type and assigned first, so the lines
                        // that follow set fields on that new object.
                        Office usersOffice = new Office( officeTypeId );
                        userPersonProfile.WhoAmI.PersonsOffice = usersOffice;
                        userPersonProfile.WhoAmI.PersonsOffice.Id = dr[ "OfficeID" ].GetSafeInt();
                        userPersonProfile.WhoAmI.PersonsOffice.Name = dr[ "OfficeName" ].GetSafeString();
                        userPersonProfile.WhoAmI.PersonsOffice.ParentCompany.Id = dr[ "CompanyID" ].GetSafeInt();
                        userPersonProfile.WhoAmI.PersonsOffice.TimeZone.Id = dr[ "TimeZoneID" ].GetSafeInt();
                        userPersonProfile.WhoAmI.PersonsOffice.Address.Street1 = dr[ "OfficeAddress1" ].GetSafeString();
                        userPersonProfile.WhoAmI.PersonsOffice.Address.Street2 = dr[ "OfficeAddress2" ].GetSafeString();
                        userPersonProfile.WhoAmI.PersonsOffice.Address.City = dr[ "OfficeCity" ].GetSafeString();
                        userPersonProfile.WhoAmI.PersonsOffice.Address.State = dr[ "OfficeState" ].GetSafeString();
                        userPersonProfile.WhoAmI.PersonsOffice.Address.PostalCode = dr[ "OfficePostalCode" ].GetSafeString();
                        // Office country is normalised through GetDefaultCountry and stored as its
                        // ToString text, while the person's own Country below is stored raw.
                        userPersonProfile.WhoAmI.PersonsOffice.Address.Country = LocalizationFormatUtilities.GetDefaultCountry( dr[ "OfficeCountry" ] ).ToString();

                        userPersonProfile.WhoAmI.Address.Street1 = dr[ "Address1" ].GetSafeString();
                        userPersonProfile.WhoAmI.Address.Street2 = dr[ "Address2" ].GetSafeString();
                        userPersonProfile.WhoAmI.Address.City = dr[ "City" ].GetSafeString();
                        userPersonProfile.WhoAmI.Address.State = dr[ "State" ].GetSafeString();
                        userPersonProfile.WhoAmI.Address.PostalCode = dr[ "PostalCode" ].GetSafeString();
                        userPersonProfile.WhoAmI.Address.Country = dr[ "Country" ].GetSafeString();

                        userPersonProfile.WhoAmI.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Email, dr[ "Email" ].GetSafeString() ) );
                        userPersonProfile.WhoAmI.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Work, dr[ "WorkPhone" ].GetSafeString() ) );
                        userPersonProfile.WhoAmI.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.FAX, dr[ "Fax" ].GetSafeString() ) );

                        // Roles are loaded last because SetPersonProfileRoles needs the Username
                        // and WhoAmI.Id set above. It makes at least one more database call, and
                        // more for a physician.
                        SetPersonProfileRoles( userPersonProfile );
                    }
                    else
                    {
                        // No row gives a profile with a String.Empty username and a default
                        // person, not null. Callers must test the username to detect a missing
                        // user.
                        userPersonProfile = new UserPersonProfile( String.Empty );
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve user profile", ex );
            }
            return userPersonProfile;
        }

        /// <summary>
        /// Checks whether user has any patients assigned
        /// </summary>
        /// <param name="username">The username of the user</param>
        /// <returns>True if user has any patients assigned or False is user has no patients assigned</returns>
        public bool HasAssignedPatients( string username )
        {
            bool hasAssignedPatients = false;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "HasAssignedPatients" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@UserName", SqlDbType.NVarChar, username );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@result", SqlDbType.TinyInt, 1 );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    hasAssignedPatients = Utility.GetSafeInt( sqlCommand.GetParameterValue( "result" ) ) == 1;
                }
            }
            catch (System.Exception ex)
            {
                // Failures throw rather than return false, so false only ever means the procedure
                // answered something other than 1.
                throw new Encore.Exception.DataAccessException( "Could not retrieve assigned patients status for user " + username, ex );
            }

            //return array result back to calling method
            return hasAssignedPatients;
        }

        public bool CreatePhysicianFromProfile( UserPersonProfile phy )
        {
            bool passed = false;
            try
            {
                byte[] hashedPWD;
                // SHA-1 over the ASCII bytes of the password, the same hashing as
                // CreateUserPerson, sent below as VarBinary.
                using ( SHA1 sha = SHA1.Create() )
                {
                    hashedPWD = sha.ComputeHash( Encoding.ASCII.GetBytes( phy.Password ) );
                }

                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "InsertPhysician" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Address1", SqlDbType.NVarChar, phy.WhoAmI.Address.Street1 );
                    sqlCommand.AddInParameter( "@Address2", SqlDbType.NVarChar, phy.WhoAmI.Address.Street2 );
                    sqlCommand.AddInParameter( "@City", SqlDbType.NVarChar, phy.WhoAmI.Address.City );
                    sqlCommand.AddInParameter( "@State", SqlDbType.NVarChar, phy.WhoAmI.Address.State );
                    sqlCommand.AddInParameter( "@PostalCode", SqlDbType.NVarChar, phy.WhoAmI.Address.PostalCode );
                    sqlCommand.AddInParameter( "@Country", SqlDbType.NVarChar, phy.WhoAmI.Address.Country );
                    sqlCommand.AddInParameter( "@Email", SqlDbType.NVarChar, phy.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.Email ) );
                    sqlCommand.AddInParameter( "@Fax", SqlDbType.NVarChar, phy.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.FAX ) );
                    // The website contact is sent as @URL. All contact values are looked up by
                    // type in WhoAmI.ContactMethods.
                    sqlCommand.AddInParameter( "@URL", SqlDbType.NVarChar, phy.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.Website ) );
                    sqlCommand.AddInParameter( "@WorkPhone", SqlDbType.NVarChar, phy.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.Work ) );
                    sqlCommand.AddInParameter( "@Title", SqlDbType.NVarChar, phy.WhoAmI.Title );
                    sqlCommand.AddInParameter( "@FirstName", SqlDbType.NVarChar, phy.WhoAmI.FirstName );
                    sqlCommand.AddInParameter( "@LastName", SqlDbType.NVarChar, phy.WhoAmI.LastName );

                    // Gets the physician role object; when GetPersonRole yields null, p is null.
                    Physician p = (Physician)phy.WhoAmI.GetPersonRole( EncoreRoleType.Physician ) as Physician;
                    // Without a physician role the five practice parameters are not added at all,
                    // so their values are left to the procedure.
                    if ( p != null )
                    {
                        sqlCommand.AddInParameter( "@GroupPractice", SqlDbType.NVarChar, p.GroupPractice.Name );
                        // The group practice's ToBeRegistered flag feeds @RegisteredOffice.
                        sqlCommand.AddInParameter( "@RegisteredOffice", SqlDbType.Bit, p.GroupPractice.ToBeRegistered );
                        sqlCommand.AddInParameter( "@HospitalAffiliation", SqlDbType.NVarChar, p.HospitalAffiliation );
                        sqlCommand.AddInParameter( "@TimeZoneID", SqlDbType.Int, p.GroupPractice.TimeZone.Id );
                        sqlCommand.AddInParameter( "@UPIN", SqlDbType.NVarChar, p.UniquePhysicianId );
                    }
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, phy.Username );
                    sqlCommand.AddInParameter( "@Password", SqlDbType.VarBinary, hashedPWD );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@UserID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@PhysicianExists", SqlDbType.TinyInt, 1 );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    // An output of 0 means no existing physician matched, so the insert counts as
                    // passed.
                    passed = Utility.GetSafeInt( sqlCommand.GetParameterValue( "PhysicianExists" ) ) == 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not create physician " + phy.Username, ex );
            }

            return passed;
        }

        public bool UpdatePhysicianFromProfile( string oldUsername, UserPersonProfile profile )
        {
            bool passed = false;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "UpdatePhysician" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@NewUsername", SqlDbType.NVarChar, profile.Username );
                    sqlCommand.AddInParameter( "@OldUsername", SqlDbType.NVarChar, oldUsername );
                    sqlCommand.AddInParameter( "@PhysicianID", SqlDbType.Int, profile.WhoAmI.Id );
                    // Deleted is sent as Int 1 or 0 here, with the same Status rule as the user
                    // methods.
                    sqlCommand.AddInParameter( "@Deleted", SqlDbType.Int, profile.Status == UserStatus.Inactive ? 1 : 0 );

                    sqlCommand.AddInParameter( "@FirstName", SqlDbType.NVarChar, profile.WhoAmI.FirstName );
                    sqlCommand.AddInParameter( "@LastName", SqlDbType.NVarChar, profile.WhoAmI.LastName );
                    sqlCommand.AddInParameter( "@Title", SqlDbType.NVarChar, profile.WhoAmI.Title );

                    sqlCommand.AddInParameter( "@Address1", SqlDbType.NVarChar, profile.WhoAmI.Address.Street1 );
                    sqlCommand.AddInParameter( "@Address2", SqlDbType.NVarChar, profile.WhoAmI.Address.Street2 );
                    sqlCommand.AddInParameter( "@City", SqlDbType.NVarChar, profile.WhoAmI.Address.City );
                    sqlCommand.AddInParameter( "@State", SqlDbType.NVarChar, profile.WhoAmI.Address.State );
                    sqlCommand.AddInParameter( "@PostalCode", SqlDbType.NVarChar, profile.WhoAmI.Address.PostalCode );
                    sqlCommand.AddInParameter( "@Country", SqlDbType.NVarChar, profile.WhoAmI.Address.Country );

                    sqlCommand.AddInParameter( "@Email", SqlDbType.NVarChar, profile.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.Email ) );
                    sqlCommand.AddInParameter( "@Fax", SqlDbType.NVarChar, profile.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.FAX ) );
                    sqlCommand.AddInParameter( "@WorkPhone", SqlDbType.NVarChar, profile.WhoAmI.ContactMethods.GetValue( ContactMethodTypes.Work ) );

                    Physician p = profile.WhoAmI.GetPersonRole( EncoreRoleType.Physician ) as Physician;
                    sqlCommand.AddInParameter( "@GroupPractice", SqlDbType.NVarChar, p.GroupPractice.Name );
                    sqlCommand.AddInParameter( "@UPIN", SqlDbType.NVarChar, p.UniquePhysicianId );
                    // The time zone ID goes as SmallInt here but as Int in
                    // CreatePhysicianFromProfile.
                    sqlCommand.AddInParameter( "@TimeZoneID", SqlDbType.SmallInt, p.GroupPractice.TimeZone.Id );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@PhysicianUpdated", SqlDbType.Int, sizeof( int ) );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    passed = Utility.GetSafeInt( sqlCommand.GetParameterValue( "PhysicianUpdated" ) ) == 1;
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not update profile for user " + oldUsername, ex );
            }

            return passed;
        }


        /// <summary>
        /// Returns the company ID output for a username, after conversion with GetSafeInt.
        /// </summary>
        public int GetCompanyIDByUsername( string username )
        {
            int companyId = -1;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetCompanyIDByUsername" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, username );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@CompanyID", SqlDbType.Int, sizeof( int ) );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    companyId = sqlCommand.GetParameterValue( "CompanyID" ).GetSafeInt();
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not get company id for user:  " + username + ".", ex );
            }

            //return result back to calling method
            return companyId;
        }

        /// <summary>
        /// Asks whether a given hash matches one of the user's stored past passwords. The caller
        /// supplies the hash, so it must be computed the same way as the hashes this class writes.
        /// </summary>
        public bool IsPasswordInHistory( string username, byte[] passwordHash )
        {
            bool passwordExists = false;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPasswordFromHistory" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@username", SqlDbType.NVarChar, username );
                    sqlCommand.AddInParameter( "@password", SqlDbType.VarBinary, passwordHash );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@passwordexists", SqlDbType.Int, 4 );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    // Only an output of 1 counts as a match; any other value means not found.
                    passwordExists = Utility.GetSafeInt( sqlCommand.GetParameterValue( "passwordexists" ) ) == 1;
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve password history for user " + username, ex );
            }
            return passwordExists;
        }

        /// <summary>
        /// Confirms an invitation by its GUID. Only InvitationGuid on the passed object is used,
        /// and nothing is read back.
        /// </summary>
        public void ConfirmPhysicianInvitation( PhysicianInvitation physicianInvitation )
        {
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "ConfirmPhysicianInvitation" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@InvitationGUID", SqlDbType.UniqueIdentifier, physicianInvitation.InvitationGuid );
                    DBEncore.ExecuteNonQuery( sqlCommand );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not confirm physician invitation " + ex );
            }
        }

        /// <summary>
        /// Creates an invitation from the instance Username and the physician's email, then writes
        /// the database-generated GUID back onto the passed object. That GUID is the key that
        /// GetPhysicianInvitation and ConfirmPhysicianInvitation take.
        /// </summary>
        public void InsertPhysicianInvitation( PhysicianInvitation physicianInvitation )
        {
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "InsertPhysicianInvitation" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@PhysicianEmail", SqlDbType.NVarChar, physicianInvitation.PhysicianEmail );
                    // Whitespace-only text counts as empty: "   " is not sent at all, while " hi "
                    // is sent untrimmed.
                    if ( physicianInvitation.EmailText.Trim().Length > 0 )
                    {
                        sqlCommand.AddInParameter( "@EmailText", SqlDbType.NVarChar, physicianInvitation.EmailText );
                    }

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@InvitationGUID", SqlDbType.UniqueIdentifier, 16 );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    physicianInvitation.InvitationGuid = (Guid)sqlCommand.GetParameterValue( "InvitationGUID" );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not insert physician invitation " + ex );
            }
        }

        /// <summary>
        /// Returns the invitation for a GUID, or null when there is no row. The GUID on the result
        /// is the argument itself, not a column value.
        /// </summary>
        public PhysicianInvitation GetPhysicianInvitation( Guid invitationGuid )
        {
            PhysicianInvitation physicianInvitation = null;

            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPhysicianInvitation" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@InvitationGUID", SqlDbType.UniqueIdentifier, invitationGuid );
                    //Execute 
                    using ( DataTable dt = DBEncore.GetDataTable( sqlCommand ) )
                    {
                        if ( dt.Rows.Count > 0 )
                        {
                            DataRow dr = dt.Rows[ 0 ];
                            physicianInvitation = new PhysicianInvitation( dr[ "InviterUserID" ].GetSafeInt(), dr[ "CompanyID" ].GetSafeInt(), dr[ "PhysicianEmail" ].GetSafeString() );
                            physicianInvitation.InvitationGuid = invitationGuid;
                            physicianInvitation.EmailText = dr[ "EmailText" ].GetSafeString();
                            physicianInvitation.DateCreated = dr[ "DateCreated" ].GetSafeDateTime();
                            // This method does not act on Deleted; it only passes the flag on to
                            // the caller.
                            physicianInvitation.Deleted = dr[ "Deleted" ].GetSafeBoolean();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not get physician invitation " + ex );
            }


            return physicianInvitation;
        }

        /// <summary>
        /// Returns a user's ID by name. Unlike UserExists it returns the ID rather than a bool, and
        /// it declares the company output as SmallInt of size 2.
        /// </summary>
        public int GetClinicianIDByUser( string username )
        {
            int userId;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserIDByName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@name", System.Data.SqlDbType.NVarChar, username );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@UserID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@CompanyID", SqlDbType.SmallInt, 2 );

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    object result = sqlCommand.GetParameterValue( "UserID" );
                    // Only the user ID is read; the company output is ignored.
                    userId = result.GetSafeInt();
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve clinician ID for user " + username, ex );
            }
            return userId;
        }

        #endregion Public Methods

        #region Helper Methods

        /// <summary>
        /// Fills profile.WhoAmI with a role object for each role GetUserRoles returns, and for a
        /// physician role also loads specialty, UPIN and affiliation. Roles for which the factory
        /// returns null are skipped without error.
        /// </summary>
        private void SetPersonProfileRoles( UserPersonProfile profile )
        {
            IList<EncoreRoleType> myRoles = GetUserRoles( profile.Username );
            EncorePersonRole encorePersonRole;
            foreach ( EncoreRoleType encoreRoleType in myRoles )
            {
                // The factory ties each role to profile.WhoAmI as its associated person.
                encorePersonRole = EncorePersonRole.Factory( encoreRoleType, profile.WhoAmI );
                if ( encorePersonRole != null )
                {
                    profile.WhoAmI.Add( encorePersonRole );
                    if ( encorePersonRole.RoleType == EncoreRoleType.Physician )
                    {
                        // Runs one more query per physician role, keyed by the profile's username
                        // and person ID.
                        PopulatePhysicianPersonRole( profile, encorePersonRole as Physician );
                    }
                }
            }
        }

        /// <summary>
        /// Reads the physician profile row for the profile's person and copies only specialty, UPIN
        /// and hospital affiliation onto the role. Name and address stay as GetUserProfile loaded
        /// them. With no row, the role keeps its defaults.
        /// </summary>
        private void PopulatePhysicianPersonRole( UserPersonProfile profile, Physician phy )
        {
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPhysicianProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, profile.Username );
                    sqlCommand.AddInParameter( "@PhysicianID", SqlDbType.Int, profile.WhoAmI.Id );

                    //Execute 
                    using ( DataTable dt = DBEncore.GetDataTable( sqlCommand ) )
                    {
                        if ( dt.Rows.Count > 0 )
                        {
                            DataRow row = dt.Rows[ 0 ];
                            phy.PhysicianSpecialtyID = (PhysicianSpecialty)row[ "SpecialtyID" ].GetSafeInt();
                            phy.UniquePhysicianId = row[ "UPIN" ].GetSafeString();
                            phy.HospitalAffiliation = row[ "HospitalAffiliation" ].GetSafeString();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve physician profile for person id:" + profile.Username, ex );
            }

        }

        #endregion Helper Methods

        #region Physician Methods

        /// <summary>
        /// Loads one physician with contact details from the physician profile procedure, choosing
        /// between office and personal columns by the registration flag. Returns null when there is
        /// no row.
        /// </summary>
        public Physician GetPhysician( int physicianID )
        {
            Physician phy = null;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPhysicianProfile" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@PhysicianID", SqlDbType.Int, physicianID );

                    //Execute 
                    using ( DataTable dt = DBEncore.GetDataTable( sqlCommand ) )
                    {
                        if ( dt.Rows.Count > 0 )
                        {
                            DataRow dr = dt.Rows[ 0 ];
                            Person personPrf = new Person();
                            bool registered = dr[ "Registered" ].GetSafeBoolean();
                            personPrf.SetRegistrationStatus( registered );
                            personPrf.FirstName = dr[ "FirstName" ].GetSafeString();
                            personPrf.LastName = dr[ "LastName" ].GetSafeString();
                            personPrf.Title = dr[ "Title" ].GetSafeString();
                            personPrf.Id = dr[ "PhysicianID" ].GetSafeInt();

                            //these are populated based on whether a physician is registered or not
                            //if registered use office address else use own address
                            if ( registered )
                            {
                                // Example: Registered = 1 fills the address from OfficeAddress1
                                // through OfficeCountry and the phones from the Office* columns;
                                // Registered = 0 uses Address1 through Country and the personal
                                // phone columns.
                                personPrf.Address.Street1 = dr[ "OfficeAddress1" ].GetSafeString();
                                personPrf.Address.Street2 = dr[ "OfficeAddress2" ].GetSafeString();
                                personPrf.Address.City = dr[ "OfficeCity" ].GetSafeString();
                                personPrf.Address.State = dr[ "OfficeState" ].GetSafeString();
                                personPrf.Address.PostalCode = dr[ "OfficePostalCode" ].GetSafeString();
                                personPrf.Address.Country = dr[ "OfficeCountry" ].GetSafeString();

                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Home, dr[ "OfficeHomePhone" ].GetSafeString() ) );
                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.FAX, dr[ "OfficeFax" ].GetSafeString() ) );
                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Work, dr[ "OfficeWorkPhone" ].GetSafeString() ) );
                                // The alternate phone is stored under the Cell contact type, here
                                // and in the other branch.
                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Cell, dr[ "OfficeAlternatePhone" ].GetSafeString() ) );
                            }
                            else
                            {
                                personPrf.Address.Street1 = dr[ "Address1" ].GetSafeString();
                                personPrf.Address.Street2 = dr[ "Address2" ].GetSafeString();
                                personPrf.Address.City = dr[ "City" ].GetSafeString();
                                personPrf.Address.State = dr[ "State" ].GetSafeString();
                                personPrf.Address.PostalCode = dr[ "PostalCode" ].GetSafeString();
                                personPrf.Address.Country = dr[ "Country" ].GetSafeString();

                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Home, dr[ "HomePhone" ].GetSafeString() ) );
                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.FAX, dr[ "Fax" ].GetSafeString() ) );
                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Work, dr[ "WorkPhone" ].GetSafeString() ) );
                                personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Cell, dr[ "AlternatePhone" ].GetSafeString() ) );
                            }

                            phy = new Physician( personPrf );
                            phy.PhysicianSpecialtyID = (PhysicianSpecialty)dr[ "SpecialtyID" ].GetSafeInt();
                            // The specialty description is derived from the enum value by
                            // ConvertEnumToString, not read from a column.
                            phy.PhysicianSpecialityDesc = Utility.ConvertEnumToString( phy.PhysicianSpecialtyID );
                            phy.UniquePhysicianId = dr[ "UPIN" ].GetSafeString();
                            phy.GroupPractice.Name = dr[ "GroupPractice" ].GetSafeString();
                            phy.HospitalAffiliation = dr[ "HospitalAffiliation" ].GetSafeString();
                            // Email and URL are added to personPrf after the Physician was built
                            // from it, whichever branch ran.
                            personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Email, dr[ "Email" ].GetSafeString() ) );
                            personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Website, dr[ "URL" ].GetSafeString() ) );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve physician detail " + physicianID, ex );
            }
            return phy;
        }

        /// <summary>
        /// Lists a company's physicians for the instance Username, one Physician per row, with work
        /// phone and fax but no country or company data.
        /// </summary>
        public IList<Physician> GetPhysicians( int companyId )
        {
            //Declarations
            IList<Physician> physicians = new List<Physician>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPhysicians" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    // Sent as SmallInt, so callers must keep companyId within -32768 to 32767.
                    sqlCommand.AddInParameter( "@CompanyID", SqlDbType.SmallInt, companyId );

                    //Execute 
                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            Person personPrf = new Person();
                            personPrf.Id = dr[ "PhysicianID" ].GetSafeInt();
                            personPrf.FirstName = dr[ "FirstName" ].GetSafeString();
                            personPrf.LastName = dr[ "LastName" ].GetSafeString();
                            personPrf.SetRegistrationStatus( dr[ "Registered" ].GetSafeBoolean() );
                            personPrf.Title = dr[ "Title" ].GetSafeString();

                            personPrf.Address.Street1 = dr[ "Address1" ].GetSafeString();
                            personPrf.Address.Street2 = dr[ "Address2" ].GetSafeString();
                            personPrf.Address.City = dr[ "City" ].GetSafeString();
                            personPrf.Address.State = dr[ "State" ].GetSafeString();
                            personPrf.Address.PostalCode = dr[ "PostalCode" ].GetSafeString();

                            personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.Work, dr[ "WorkPhone" ].GetSafeString() ) );
                            personPrf.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.FAX, dr[ "Fax" ].GetSafeString() ) );
                            Physician physicaian = new Physician( personPrf );
                            physicaian.UniquePhysicianId = dr[ "UPIN" ].GetSafeString();
                            physicians.Add( physicaian );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve authorized physician list", ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return physicians;
        }

        #endregion Physician Methods

        /// <summary>
        /// Creates a user from a Person inside a transaction. The procedure generates the username;
        /// the new person ID and GUID are written onto the passed Person, and userProfile is
        /// replaced by a new profile around it. The given roles are then added and stored through
        /// SetPersonRoles before the commit. Any failure rolls back and throws DataAccessException.
        /// </summary>
        public void AddUser( Person user, ref UserPersonProfile userProfile, string password, List<Encore.EDI.DataContainers.EncoreRoleType> userRoles, bool active, string externalID )
        {
            try
            {
                byte[] hashedPWD;
                using ( SHA1 sha = SHA1.Create() )
                {
                    // SHA-1 over the ASCII bytes of the password, as in CreateUserPerson.
                    hashedPWD = sha.ComputeHash( Encoding.ASCII.GetBytes( password ) );
                }

                DBEncore.BeginTransaction();

                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "InsertUserFromEntity" ) )
                {

                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, this.Username );
                    sqlCommand.AddInParameter( "@CompanyID", SqlDbType.Int, this.CompanyID );
                    sqlCommand.AddInParameter( "@password", SqlDbType.VarBinary, hashedPWD );
                    sqlCommand.AddInParameter( "@FirstName", SqlDbType.NVarChar, user.FirstName );
                    sqlCommand.AddInParameter( "@LastName", SqlDbType.NVarChar, user.LastName );
                    sqlCommand.AddInParameter( "@Title", SqlDbType.NVarChar, user.Title );
                    // The office is identified by its GUID here, not by the numeric ID that
                    // CreateUserPerson sends.
                    sqlCommand.AddInParameter( "@OfficeGUID", SqlDbType.UniqueIdentifier, user.PersonsOffice.OfficeGuid );
                    // active is inverted into the Deleted bit, so active true sends 0.
                    sqlCommand.AddInParameter( "@Deleted", SqlDbType.Bit, !active );
                    sqlCommand.AddInParameter( "@ExternalID", SqlDbType.NVarChar, externalID );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@GeneratedUserName", SqlDbType.NVarChar, 50 );
                    sqlCommand.AddOutParameter( "@PersonID", SqlDbType.Int, sizeof( int ) );
                    sqlCommand.AddOutParameter( "@PersonGUID", SqlDbType.UniqueIdentifier, 16 );

                    // A missing LastUpdateTime is sent as an explicit NULL, so the parameter is
                    // always present.
                    if ( user.LastUpdateTime.HasValue )
                    {
                        sqlCommand.AddInParameter( "@LastUpdateTime", SqlDbType.DateTime, user.LastUpdateTime );
                    }
                    else
                    {
                        sqlCommand.AddInParameter( "@LastUpdateTime", SqlDbType.DateTime, DBNull.Value );
                    }

                    //Execute 
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //return select back to calling method
                    string generatedUserName = sqlCommand.GetParameterValue( "GeneratedUserName" ).GetSafeString();
                    user.Id = sqlCommand.GetParameterValue( "PersonID" ).GetSafeInt();
                    user.GUID = sqlCommand.GetParameterValue( "PersonGUID" ).GetSafeGuid();
                    // The ref argument is overwritten, so any profile the caller passed in is
                    // discarded. Inactive mirrors the Deleted bit sent above.
                    userProfile = new UserPersonProfile( generatedUserName, user );
                    userProfile.Inactive = !active;

                }
                // Roles go straight into WhoAmI.Roles. SetPersonRoles then writes them using the
                // person ID read back above.
                foreach ( Encore.EDI.DataContainers.EncoreRoleType role in userRoles )
                {
                    userProfile.WhoAmI.Roles.Add( EncorePersonRole.Factory( role, userProfile.WhoAmI ) );
                }
                SetPersonRoles( userProfile );
                DBEncore.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                DBEncore.RollbackTransaction();
                throw new Encore.Exception.DataAccessException( "Could not add user " + user.FirstName + " " + user.LastName, ex );
            }
        }

        public string GetUniqueUsername( string username )
        {
            var uniqueUsername = string.Empty;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUniqueUsername" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@SuggestedUsername", SqlDbType.NVarChar, username );

                    //out paramaters to SQL command wrapper   
                    sqlCommand.AddOutParameter( "@GeneratedUsername", SqlDbType.NVarChar, 50 );

                    //Execute
                    DBEncore.ExecuteNonQuery( sqlCommand );

                    //Convert the result
                    uniqueUsername = sqlCommand.GetParameterValue( "@GeneratedUsername" ).GetSafeString();
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not generate a unique username.", ex );
            }
            //Return the unique username
            return uniqueUsername;
        }

        /// <summary>
        /// Iterator: nothing runs until the caller enumerates. On the first MoveNext the procedure
        /// runs, all matching usernames are buffered and Disconnect is called; only then is each
        /// profile loaded with GetProfile. Buffering first is needed because C# forbids yield
        /// return inside a try block that has a catch clause.
        /// </summary>
        public IEnumerable<UserPersonProfile> SearchUsersByFirstName( string name )
        {
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "SearchUsersByFirstName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@NAME", SqlDbType.NVarChar, name );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string userName = dr[ "UserName" ].GetSafeString();
                            names.Add( userName );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find users with name " + name, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            // Each yielded profile costs a GetProfile call plus its role queries, and enumerating
            // the result twice runs the whole search again.
            foreach ( string userName in names )
            {
                yield return GetProfile( userName );
            }
        }

        public IEnumerable<UserPersonProfile> SearchUsersByUserName( string userName )
        {
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "SearchUsersByUserName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@USERNAME", SqlDbType.NVarChar, userName );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find users with name " + userName, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        /// <summary>
        /// Same pattern, matching on last name. The argument is named userName but carries the
        /// last-name search text.
        /// </summary>
        public IEnumerable<UserPersonProfile> SearchUsersByLastName( string userName )
        {
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "SearchUsersByLastName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@name", SqlDbType.NVarChar, userName );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find users with name " + userName, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        /// <summary>
        /// Same pattern, searching by ship-to number, which is sent as NChar rather than NVarChar.
        /// </summary>
        public IEnumerable<UserPersonProfile> SearchUsersByShipToNumber( string shipToNumber )
        {
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "SearchUsersByShipToNumber" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@shipToNumber", SqlDbType.NChar, shipToNumber );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find users with name " + shipToNumber, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        /// <summary>
        /// Same pattern, matching users by company name.
        /// </summary>
        public IEnumerable<UserPersonProfile> SearchUsersByCompany( string company )
        {
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "SearchUsersByCompany" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@company", SqlDbType.NVarChar, company );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find users with company name " + company, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        /// <summary>
        /// Same pattern, matching users by postal code.
        /// </summary>
        public IEnumerable<UserPersonProfile> SearchUsersByPostalCode( string postalCode )
        {
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "SearchUsersByPostalCode" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@PostalCode", SqlDbType.NVarChar, postalCode );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find users with postal code " + postalCode, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        /// <summary>
        /// Same pattern, matching users by office name.
        /// </summary>
        public IEnumerable<UserPersonProfile> SearchUsersByOffice( string office )
        {
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "SearchUsersByOffice" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@office", SqlDbType.NVarChar, office );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find users with office name " + office, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        //UserMgmt-GetCompanyAdmins
        public IEnumerable<UserPersonProfile> GetCompanyAdminUsersForCompany( int companyID )
        {
            // Buffers the admin usernames for the company before yielding any profile, as the
            // search methods above do. Like them, it runs only when enumerated.
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetAdminUsersforCompany" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@companyID", SqlDbType.Int, companyID );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find admin users for company " + companyID, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        //UserMgmt-GetOfficeAdmins
        public IEnumerable<UserPersonProfile> GetOfficeAdminUsersForUserName( string userName )
        {
            // Buffers the usernames that GetOfficeAdminUsersforUserName returns for the given
            // userName, then yields their full profiles one by one.
            List<string> names = new List<string>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetOfficeAdminUsersforUserName" ) )
                {
                    //add inparameters to SQL command wrapper
                    sqlCommand.AddInParameter( "@userName", SqlDbType.NVarChar, userName );

                    using ( IDataReader dr = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dr.Read() )
                        {
                            string name = dr[ "UserName" ].GetSafeString();
                            names.Add( name );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Unable to find admin users for office " + userName, ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            foreach ( string name in names )
            {
                yield return GetProfile( name );
            }
        }

        /// <summary>
        /// Reads a user's password expiration day count as a scalar converted with GetSafeInt.
        /// Failures throw DataAccessException rather than returning a value.
        /// </summary>
        public int GetPasswordExpirationDays( String username )
        {
            int expirationDays = -1;

            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetPasswordExpirationDaysByUser" ) )
                {
                    sqlCommand.AddInParameter( "@Username", SqlDbType.NVarChar, username );
                    expirationDays = Utility.GetSafeInt( DBEncore.ExecuteScalar( sqlCommand ) );
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException( "Could not retrieve password expiration days for user " + username, ex );
            }

            return expirationDays;
        }

        /// <summary>
        /// Function to check whether user with this ExternalID exists or not
        /// </summary>
        /// <param name="externalID">User External ID</param>
        /// <returns>True if the external id does not yet exist for the company id</returns>
        public bool IsUserExternalIDUnique( string externalID, int companyId )
        {
            bool isUnique = false;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "IsUserExternalIDExists" ) )
                {
                    sqlCommand.AddInParameter( "@CompanyID", SqlDbType.Int, companyId );
                    sqlCommand.AddInParameter( "@ExternalID", SqlDbType.NVarChar, externalID );
                    sqlCommand.AddOutParameter( "@ExistsFlag", SqlDbType.Bit );
                    // ExecuteScalar is used only to run the procedure; its return value is ignored
                    // and the answer comes from the @ExistsFlag output.
                    DBEncore.ExecuteScalar( sqlCommand );

                    bool exists = Utility.GetSafeBoolean( sqlCommand.GetParameterValue( "@ExistsFlag" ) );
                    // Inverted: a flag of true means the external ID is already taken, so unique
                    // is false.
                    isUnique = !exists;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException( "Unable to retrieve external id is unique or not. Company ID is : " + companyId + " External ID is : " + externalID, ex );
            }
            return isUnique;
        }

        /// <summary>
        /// Resolves an external ID within a company to the user's GUID, ID and username through
        /// output parameters. The outs start as Guid.Empty, 0 and an empty string; C# requires out
        /// parameters to be assigned on every normal return.
        /// </summary>
        public void GetUserMappingByExternalID( string externalID, int companyID,
            out System.Guid userGuid, out int userID, out string userName )
        {
            userGuid = System.Guid.Empty;
            userID = 0;
            userName = string.Empty;
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "GetUserMappingByExternalID" ) )
                {
                    sqlCommand.AddInParameter( "@CompanyID", SqlDbType.Int, companyID );
                    sqlCommand.AddInParameter( "@ExternalID", SqlDbType.NVarChar, externalID );
                    sqlCommand.AddOutParameter( "@UserGUID", SqlDbType.UniqueIdentifier );
                    sqlCommand.AddOutParameter( "@UserID", SqlDbType.Int );
                    // The username output is VarChar with no size given, unlike the 50-character
                    // NVarChar outputs elsewhere in this class.
                    sqlCommand.AddOutParameter( "@userName", SqlDbType.VarChar );
                    DBEncore.ExecuteScalar( sqlCommand );

                    userGuid = Utility.GetSafeGuid( sqlCommand.GetParameterValue( "@UserGUID" ) );
                    userID = Utility.GetSafeInt( sqlCommand.GetParameterValue( "@UserID" ) );
                    userName = Utility.GetSafeString( sqlCommand.GetParameterValue( "@userName" ) );
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException( "Unable to retrieve user mapping information. Company ID is : " + companyID + " External ID is : " + externalID, ex );
            }
        }

        /// <summary>
        /// Moves a list of users to another office in one procedure call using a table-valued
        /// parameter. It logs failures instead of throwing and returns false only when that call
        /// fails. A non-positive office ID, or a null or empty list, skips the call and still
        /// returns true.
        /// </summary>
        public bool UpdateUsersOffice( int newOfficeID, List<int> userIDs )
        {
            var retVal = true;
            // Example: (0, [4, 5]) and (7, []) both return true without touching the database; (7,
            // [4, 5]) sends both IDs.
            if ( newOfficeID > 0 && userIDs != null && userIDs.Count > 0 )
            {
                //Convert the user ids to a data table
                try
                {
                    IList<string> users = userIDs.ConvertAll<string>( ConvertIntToString );
                    // The IDs become rows of a table named UserIDs with a single ListItem column,
                    // which is the DataTable passed as the dbo.udtList table-type parameter.
                    DataTable dtUserID = Utility.GetTableFromStringsIDS( users, "UserIDs", "ListItem" );

                    using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "MoveUsersBetweenSameTypeOffices" ) )
                    {
                        //add inparameters to SQL command wrapper
                        sqlCommand.AddInParameter( "@UserIDs", "dbo.udtList", dtUserID );
                        sqlCommand.AddInParameter( "@OfficeID", SqlDbType.Int, newOfficeID );
                        sqlCommand.AddInParameter( "@UserName", SqlDbType.NVarChar, this.Username );

                        //Execute
                        DBEncore.ExecuteNonQuery( sqlCommand );
                    }
                }
                catch (System.Exception ex)
                {
                    retVal = false;
                    List<string> users = userIDs.ConvertAll<string>( ConvertIntIdToString );

                    // The log line lists the office and all user IDs joined by commas; for office
                    // 7 with users 4 and 5 it contains "4,5".
                    Log.LogError( "An error encountered while executing UpdateUsersOffice. The office ID is : " + newOfficeID + "User ID's are : " + String.Join( ",", users.ToArray() ), ex, MethodBase.GetCurrentMethod().DeclaringType );
                }
            }
            return retVal;
        }

        #region Manage Patient Groups

        /// <summary>
        /// Lists a company's patient groups with their active flags, one per reader row, in
        /// procedure order.
        /// </summary>
        public IList<PatientGroup> GetPatientGroupsByCompany( int companyID )
        {
            List<PatientGroup> patientGroups = new List<PatientGroup>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "dbo.GetPatientGroupsByCompany" ) )
                {
                    sqlCommand.AddInParameter( "@CompanyID", System.Data.SqlDbType.Int, companyID );

                    using ( IDataReader dataReader = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dataReader.Read() )
                        {
                            PatientGroup patientGroup = new PatientGroup
                            {
                                ID = Utility.GetSafeInt( dataReader[ "GroupID" ] ),
                                Name = Utility.GetSafeString( dataReader[ "GroupName" ] ),
                                IsActive = Utility.GetSafeBoolean( dataReader[ "IsActive" ] )
                            };
                            patientGroups.Add( patientGroup );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException( string.Format( "Method-GetPatientGroupsByCompany : Could not get PatientGroups for parameters : companyID = {0}", companyID ), ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return patientGroups;
        }

        /// <summary>
        /// Lists the groups assigned to a user in procedure order. IsActive is set to true for each
        /// group without reading a column.
        /// </summary>
        public IList<PatientGroup> GetPatientGroupsAssignedToUser( int companyID, int userID )
        {
            List<PatientGroup> patientGroups = new List<PatientGroup>();
            try
            {
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "dbo.GetOrderedPatientGroupsByUser" ) )
                {
                    sqlCommand.AddInParameter( "@CompanyID", System.Data.SqlDbType.Int, companyID );
                    sqlCommand.AddInParameter( "@UserID", System.Data.SqlDbType.Int, userID );

                    using ( IDataReader dataReader = DBEncore.GetDataReader( sqlCommand ) )
                    {
                        while ( dataReader.Read() )
                        {
                            PatientGroup patientGroup = new PatientGroup
                            {
                                ID = Utility.GetSafeInt( dataReader[ "GroupID" ] ),
                                Name = Utility.GetSafeString( dataReader[ "GroupName" ] ),
                                IsActive = true
                            };
                            patientGroups.Add( patientGroup );
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException( string.Format( "Method-GetPatientGroupsAssignedToUser : Could not get PatientGroups for user : companyID = {0}, userID = {1}", companyID, userID ), ex );
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return patientGroups;
        }

        /// <summary>
        /// Sends a user's patient group IDs as a table-valued parameter. Returns true once the call
        /// completes, and false after logging any failure; it never throws.
        /// </summary>
        public bool UpdatePatientGroupAssignedToUser( int companyID, int userID, IList<int> groupIDs )
        {
            bool status = false;
            try
            {
                // The IDs are packed into a DataTable named udtGenIDs with an ID column, passed
                // below as the dbo.GenIDs table type.
                DataTable dt = Utility.GetTableFromIDS( groupIDs, "udtGenIDs", "ID" );
                using ( ISqlCommandWrapper sqlCommand = DBEncore.CreateCommand( "dbo.AssignPatientGroupToUser" ) )
                {
                    sqlCommand.AddInParameter( "@CompanyID", System.Data.SqlDbType.Int, companyID );
                    sqlCommand.AddInParameter( "@UserID", System.Data.SqlDbType.Int, userID );
                    sqlCommand.AddInParameter( "@GenIDs", "dbo.GenIDs", dt );

                    DBEncore.ExecuteNonQuery( sqlCommand );

                    // Set only after ExecuteNonQuery returns without an exception; no output
                    // parameter is read.
                    status = true;
                }
            }
            catch (System.Exception ex)
            {
                Log.LogError( string.Format( "Method - UpdatePatientGroupAssignedToUser : Could not Assign PatientGroups to User : {0}", userID ), ex, this.GetType() );
            }
            return status;
        }

        #endregion
    }
}
