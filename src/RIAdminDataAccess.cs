/*
 * Calls the stored procedures that create, activate and check company accounts, record signed
 * agreements and build referral accounts. Most methods bind one command, run it through DBEncore
 * and read its output parameters back into return values. Database failures are rethrown wrapped:
 * as DataAccessException in most methods, and as EncoreSystemException in the referral path. The
 * two account-creation paths wrap their writes in a DBEncore transaction and commit it. Only after
 * the commit do they call OnOfficeCreated, which turns the new integer IDs into GUIDs and
 * publishes an OfficeCreatedEvent through the publisher made in the constructor. Passwords are
 * sent only as SHA-1 digests of their ASCII bytes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.DAL.Publisher.Events;
using Encore.DAL.Publisher;
using System.Security.Cryptography;
using Encore.DI;
using Encore.CoreExceptions;

namespace Encore.DAL.SQLServer
{
	/// <summary>
	/// Every database call goes through DBEncore. The agreement, resupply and referral methods take
	/// the acting user from the Username member rather than from an argument.
	/// </summary>
	public class RIAdminDataAccess : DALBase, IRIAdminDataAccess
	{
		public RIAdminDataAccess() : base()
		{
            // Each instance builds its own FrameworkEventPublisher here, so OnOfficeCreated
            // publishes through a publisher that belongs to this object only.
            EventPublisher = new FrameworkEventPublisher();
		}

		/// <summary>
		/// Create a new company with company admin account
		/// </summary>
		/// <param name="soldTo">soldTo</param>
		/// <param name="shipTo">shipTo</param>
		/// <param name="companyName">companyName </param>
		/// <param name="csr">csr</param>
		/// <param name="countryCode">Country Code</param>
		/// <param name="username">username for admin person</param>
		/// <param name="password">passord for person</param>
		/// <param name="companyID">returns the newly created company id if success, otherwise sets it to 0</param>
		/// <returns>Whether the company account is successfully created</returns>
		public bool CreateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string companyName, string csrID, string countryCode, string username, string password, out int companyID)
		{
			bool success = false;
			// Zeroed before the try so the out value is defined on every path; it holds 0 unless
			// the procedure hands back an ID.
			companyID = 0; // no company
            // Kept outside the command block because OnOfficeCreated needs it after the commit.
            int officeID = 0;
			try
			{
				// A fixed creator name is sent as @CreatorUsername; the referral path sends the
				// Username member instead.
				string creatorUsername = "EncoreAdminWebService";
				byte[] passwordBytes;
				// The digest is always 20 bytes; ASCII encoding turns any non-ASCII character into
				// '?' before hashing, and a null password throws inside the try and surfaces as
				// DataAccessException.
				using(SHA1 sha1 = SHA1.Create())
				{
					passwordBytes = sha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes(password));
				}

                // The procedure call and the commit run inside this transaction; an exception from
                // the call is handled by the catch below, which rolls it back.
                DBEncore.BeginTransaction();

				using(ISqlCommandWrapper command = DBEncore.CreateCommand("CreateCompanyAccount"))
				{
					command.AddInParameter("@CreatorUsername", SqlDbType.NVarChar, creatorUsername);
					command.AddInParameter("@SoldToCompanyID", SqlDbType.NVarChar, soldToCompanyID);
					command.AddInParameter("@ShipToCompanyID", SqlDbType.NVarChar, shipToCompanyID);
					command.AddInParameter("@CompanyName", SqlDbType.NVarChar, companyName);
					command.AddInParameter("@CsrID", SqlDbType.NVarChar, csrID);
					command.AddInParameter("@Username", SqlDbType.NVarChar, username);
					command.AddInParameter("@Password", SqlDbType.Binary, passwordBytes);	
					// The countryCode argument is bound to the @SAPCode parameter.
					command.AddInParameter("@SAPCode", SqlDbType.NVarChar, countryCode);
					command.AddOutParameter("@OfficeID", SqlDbType.Int);
					command.AddOutParameter("@Success", SqlDbType.TinyInt);
					// Declared SmallInt on the database side, but read back into an int below.
					command.AddOutParameter("@CompanyID", SqlDbType.SmallInt);
					
					DBEncore.ExecuteNonQuery(command);

					// Only the value 1 counts as success; any other value returns false while the
					// transaction is still committed and the event still published, so callers
					// must check the return value.
					success = Utility.GetSafeInt(command.GetParameterValue("Success")) == 1;
                    officeID = Utility.GetSafeInt(command.GetParameterValue("OfficeID"));
					companyID = Utility.GetSafeInt(command.GetParameterValue("CompanyID"));
				}

                // Committing first means the GUID lookups in OnOfficeCreated run against rows that
                // are already committed.
                DBEncore.CommitTransaction();

                // Notify Subscribers
                OnOfficeCreated(companyID, officeID);
			}
			catch(System.Exception ex)
			{
                // Undoes whatever the procedure wrote in this transaction; the original exception
                // is kept as the inner exception of the wrapper thrown next.
                DBEncore.RollbackTransaction();

				// throw our custom exception type
				throw new DataAccessException("Could not create company account for " + companyName, ex);
			}

			return success;
		}

		/// <summary>
		/// Create a company account, asumes the sold to already exists
		/// </summary>
		/// <param name="soldToCompanyID">soldTo</param>
		/// <param name="shipToCompanyID">shipTo</param>
		/// <param name="csrID">csr</param>
		/// <param name="username">username for admin person</param>
		/// <param name="password">passord for person</param>
		/// <returns>Whether the company account is successfully created</returns>
		public bool CreateCompanyAdminAccount(string soldToCompanyID, string shipToCompanyID, string csrID, string username, string password)
		{
			// This method opens no transaction and publishes no event; the single procedure call
			// stands on its own.
			bool success = false;
			try
			{
				byte[] passwordBytes;
				using(SHA1 sha1 = SHA1.Create())
				{
					// Same hashing rule as CreateCompanyAccount, so a digest stored by either
					// method matches the same password.
					passwordBytes = sha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes(password));
				}

				using(ISqlCommandWrapper command = DBEncore.CreateCommand("CreateCompanyAdminAccount"))
				{
					command.AddInParameter("@SoldToCompanyID", SqlDbType.NVarChar, soldToCompanyID);
					command.AddInParameter("@ShipToCompanyID", SqlDbType.NVarChar, shipToCompanyID);
					command.AddInParameter("@CsrID", SqlDbType.NVarChar, csrID);
					command.AddInParameter("@Username", SqlDbType.NVarChar, username);
					command.AddOutParameter("@Success", SqlDbType.Int, 4);
					command.AddInParameter("@Password", SqlDbType.Binary, passwordBytes);
					DBEncore.ExecuteNonQuery(command);

					// 1 means the admin account was created; any other value returns false without
					// an exception.
					success = Utility.GetSafeInt(command.GetParameterValue("Success")) == 1;
				}	
			}
			catch(System.Exception ex)
			{
				// throw our custom exception type
				throw new DataAccessException("Could not create admin account for " + soldToCompanyID, ex);
			}

			return success;
		}

		/// <summary>
		/// Activate/Deactivate a company
		/// </summary>
		/// <param name="soldTo">soldTo</param>
		/// <param name="shipTo">shipTo</param>
		/// <param name="csr">csr</param>
		/// <param name="activate">Whether to activate or deactivate</param>
		/// <returns>Whether the operation is successful</returns>
		public bool ActivateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string csrID, bool activate)
		{
			bool success = false;
			try
			{		
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("ActivateCompanyAccount"))
				{
					command.AddInParameter("@SoldToCompanyID", SqlDbType.NVarChar, soldToCompanyID);
					command.AddInParameter("@ShipToCompanyID", SqlDbType.NVarChar, shipToCompanyID);
					command.AddInParameter("@CsrID", SqlDbType.NVarChar, csrID);
					// The flag is the inverse of the argument: activate=true sends DeletedFlag 0,
					// and activate=false sends 1.
					command.AddInParameter("@DeletedFlag", SqlDbType.Int, activate ? 0 : 1);
					command.AddOutParameter("@Success", SqlDbType.Int, 4);
					DBEncore.ExecuteNonQuery(command);

					// The procedure reports its own outcome; anything but 1 returns false rather
					// than throwing.
					success = Utility.GetSafeInt(command.GetParameterValue("Success")) == 1;
				}				
			}
			catch(System.Exception ex)
			{
				// throw our custom exception type
				throw new DataAccessException("Could not activate/deactivate company " + soldToCompanyID, ex);
			}

			return success;
		}


		/// <summary>
		/// Checks a company by its numeric ID, whereas the other checks here take sold-to/ship-to
		/// pairs.
		/// </summary>
		public bool CompanyActive( int ownedByCompanyID )
		{
			bool active = false;

			try
			{
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("IsCompanyActive"))
				{
					command.AddInParameter("@CompanyID", SqlDbType.Int, ownedByCompanyID);
					command.AddOutParameter("@Deleted", SqlDbType.Int, 4);
					DBEncore.ExecuteNonQuery(command);

					// Active means Deleted is exactly 0; for example, Deleted = 1 gives false.
					active = Utility.GetSafeInt(command.GetParameterValue("Deleted")) ==0;
				}
			}
			catch(System.Exception ex)
			{
				// throw our custom exception type
				throw new DataAccessException("Could not determine if company " + ownedByCompanyID  + " is active", ex);
			}

			return active;	
		}

		/// <summary>
		/// Check wheher specified soldTo/shipTo exists in our database
		/// </summary>                                                                                                                                                                                                                                                                           
		/// <param name="soldTo">soldTo</param>
		/// <param name="shipTo">shipTo</param>
		/// <returns>
		/// Whether the soldTo/shipTo pair exists
		///		-1: Company doesn't exist
		///		0: Company exists, but not active
		///		anything else: company exists and active
		/// </returns>
		public int CompanyExists(string soldToCompanyID, string shipToCompanyID)
		{
			// The procedure's output or an exception always replaces this starting value.
			int result = 0;
		
			try
			{
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("IsCompany"))
				{
					command.AddInParameter("@SoldToCompanyID", SqlDbType.NVarChar, soldToCompanyID);
					command.AddInParameter("@ShipToCompanyID", SqlDbType.NVarChar, shipToCompanyID);
					command.AddOutParameter("@result", SqlDbType.Int,4);
					DBEncore.ExecuteNonQuery(command);

					// No mapping is done here; the caller gets the procedure's integer as it is.
					result = Utility.GetSafeInt(command.GetParameterValue("result"));
				}
			}
			catch(System.Exception ex)
			{
				// throw our custom exception type
				throw new DataAccessException("Could not retrieve existance status for company " + soldToCompanyID, ex);
			}
			
			return result;
		}

		/// <summary>
		/// Check whether the company with the specified name exists in our database
		/// </summary>
		/// <param name="name">company name</param>
		/// <returns>
		///		true: company exists
		///		false: company doesn't exist
		/// </returns>
		public bool NamedCompanyExists( string companyName )
		{
			bool exists = false;
		
			try
			{
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetCompanyIDByName"))
				{
					command.AddInParameter("@CompanyName", SqlDbType.NVarChar, companyName);
					command.AddOutParameter("@CompanyID", SqlDbType.Int, 4);
					DBEncore.ExecuteNonQuery(command);

					// Existence is inferred from the returned ID: any positive ID counts as a
					// match, while 0 or a negative value counts as no company.
					int safeCompanyID = Utility.GetSafeInt(command.GetParameterValue("CompanyID"));
					exists = safeCompanyID > 0;
				}
			}
			catch(System.Exception ex)
			{
				// throw our custom exception type
				throw new DataAccessException("Could not retrieve ID for company named " + companyName, ex);
			}
			
			return exists;
		}
		
		/// <summary>
		/// Asks GetServiceAgreementAccepted whether this user's service agreement is on record, and
		/// turns the SmallInt output into a bool through GetSafeBoolean.
		/// </summary>
		public bool IsServiceAgreementRecorded( string userName )
		{
			// initialize the return value to false
			bool haveAgreement = false;

			try
			{
				// create a command object for calling stored procedure
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetServiceAgreementAccepted"))
				{

					// add Username parameter
					command.AddInParameter( "@Username", SqlDbType.NVarChar, userName );

					// add haveAgreement out parameter
					command.AddOutParameter("@haveAgreement", SqlDbType.SmallInt);

					// execute the queryinsert action
					DBEncore.ExecuteNonQuery(command);

					haveAgreement = Utility.GetSafeBoolean(command.GetParameterValue("haveAgreement"));
				}
			}
			catch( System.Exception ex )
			{
				// throw our custom exception type
				throw new DataAccessException( "Could not retrieve Service Agreement Recorded for " + userName, ex );
			}

			return haveAgreement;
		}

		/// <summary>
		/// Same pattern as IsServiceAgreementRecorded, but it calls GetBusinessAgreementAcceptance
		/// for the business agreement.
		/// </summary>
		public bool IsBusinessAgreementRecorded(string userName)
		{
			// initialize the return value to false
			bool haveAgreement = false;

			try
			{
				// create a command object for calling stored procedure
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetBusinessAgreementAcceptance"))
				{
					// add Username parameter
					command.AddInParameter("@Username", SqlDbType.NVarChar, userName);

					// add haveAgreement out parameter
					command.AddOutParameter("@haveAgreement", SqlDbType.SmallInt);

					// execute the queryinsert action
					DBEncore.ExecuteNonQuery(command);

					haveAgreement = Utility.GetSafeBoolean(command.GetParameterValue("@haveAgreement"));
				}
			}
			catch (System.Exception ex)
			{
				// throw our custom exception type
				throw new DataAccessException("Could not retrieve Business Agreement Recorded for " + userName, ex);
			}

			return haveAgreement;
		}
		
		#region IRIAdminDataAccess Members

        /// <summary>
        /// Records the agreement under the Username member, not under a caller-supplied name; the
        /// overload below takes the user name explicitly and binds the same parameters.
        /// </summary>
        public void InsertAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText)
		{
			try
			{
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertAgreement"))
				{
					command.AddInParameter("@Username", SqlDbType.VarChar, Username);
					command.AddInParameter("@DateAccepted", SqlDbType.DateTime, dateAccepted);
					command.AddInParameter("@DigitalSignature", SqlDbType.VarChar, digitalSignature);
					// The LicenseType value is cast to short for the SmallInt column; for example,
					// an enum member with value 3 is stored as 3.
					command.AddInParameter("@AgreementTypeID", SqlDbType.SmallInt, (short)agreementType);
                    // NText is used so agreement text of any length fits, while the other strings
                    // are VarChar.
                    command.AddInParameter("@AgreementText", SqlDbType.NText, agreementText);

					DBEncore.ExecuteNonQuery(command);
				}
			}
			catch(System.Exception ex)
			{
				// throw our custom exception type
				throw new DataAccessException("Error executing InsertAgreement ", ex);
			}
		}


        /// <summary>
        /// Use this overload when the agreement belongs to someone other than the current Username,
        /// for example a user being set up by an administrator.
        /// </summary>
        public void InsertAgreement(string userName, DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertAgreement"))
                {
                    command.AddInParameter("@Username", SqlDbType.VarChar, userName);
                    command.AddInParameter("@DateAccepted", SqlDbType.DateTime, dateAccepted);
                    command.AddInParameter("@DigitalSignature", SqlDbType.VarChar, digitalSignature);
                    command.AddInParameter("@AgreementTypeID", SqlDbType.SmallInt, (short)agreementType);
                    command.AddInParameter("@AgreementText", SqlDbType.NText, agreementText);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                // throw our custom exception type
                throw new DataAccessException("Error executing InsertAgreement ", ex);
            }
        }

        /// <summary>
        /// Calls a procedure in the sr schema and adds five authorizer fields taken from
        /// authorizedUser; a null authorizedUser throws inside the try and surfaces as
        /// DataAccessException.
        /// </summary>
        public void InsertResupplyAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, DataContainers.SR.SRLicenseAgreedUser authorizedUser, string agreementText)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("sr.InsertResupplyAcceptedAgreementDetails"))
                {
                    command.AddInParameter("@Username", SqlDbType.VarChar, Username);
                    command.AddInParameter("@DateAccepted", SqlDbType.DateTime, dateAccepted);
                    command.AddInParameter("@DigitalSignature", SqlDbType.VarChar, digitalSignature);
                    command.AddInParameter("@AgreementTypeID", SqlDbType.SmallInt, (short)agreementType);
                    command.AddInParameter("@AuthorizerName", SqlDbType.VarChar, authorizedUser.AuthorizerName);
                    command.AddInParameter("@AuthorizerTitle", SqlDbType.VarChar, authorizedUser.AuthorizerTitle);
                    // The AuthorizerContact property is bound to the @PrimaryContact parameter.
                    command.AddInParameter("@PrimaryContact", SqlDbType.VarChar, authorizedUser.AuthorizerContact);
                    command.AddInParameter("@AuthorizerPhone", SqlDbType.VarChar, authorizedUser.AuthorizerPhone);
                    command.AddInParameter("@AuthorizerEmail", SqlDbType.VarChar, authorizedUser.AuthorizerEmail);
                    command.AddInParameter("@AgreementText", SqlDbType.NText, agreementText);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                // throw our custom exception type
                throw new DataAccessException("Error executing InsertAgreement ", ex);
            }
        }

        /// <summary>
        /// Runs the same creation as the overload below but discards the new company ID.
        /// </summary>
        public void CreateReferralAccount(Company company, IList<UserPersonProfile> users, string adminUsername, string adminPassword, int LCID)
        {
            CreateReferralAccountDatabaseCall(company, users, adminUsername, adminPassword, LCID);
        }

        public void CreateReferralAccount(Company company, IList<UserPersonProfile> users, string adminUsername, string adminPassword, int LCID, out int companyID)
        {
            // Assigned first so that the caller's variable holds 0 if the call below throws.
            companyID = 0;
            companyID = CreateReferralAccountDatabaseCall(company, users, adminUsername, adminPassword, LCID);
        }

        /// <summary>
        /// Builds a full account in one transaction: first the company with its admin login, then
        /// the setup of its first office, then each listed user with roles. Once committed, it
        /// publishes OfficeCreatedEvent and returns the company ID from the first procedure. Any
        /// failure rolls back and is rethrown as EncoreSystemException.
        /// </summary>
        private int CreateReferralAccountDatabaseCall(Company company, IList<UserPersonProfile> users, string adminUsername, string adminPassword, int LCID)
        {
            int companyID;
            try
            {
                // Unlike CreateCompanyAccount, the transaction opens before hashing, so every
                // later step, including the user loop, runs inside it.
                DBEncore.BeginTransaction();
                int officeID;

                byte[] adminPasswordBytes;
                using (SHA1 sha1 = SHA1.Create())
                {
                    adminPasswordBytes = sha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes(adminPassword));
                }

                // Insert the basic company itself
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("CreateCompanyAccount"))
                {
                    // The Username member is recorded as the creator, and adminUsername becomes
                    // the company's admin login.
                    command.AddInParameter("@CreatorUsername", SqlDbType.VarChar, Username);
                    command.AddInParameter("@SoldToCompanyID", SqlDbType.VarChar, company.SoldToCompanyId);
                    command.AddInParameter("@ShipToCompanyID", SqlDbType.VarChar, company.ShipToCompanyId);
                    command.AddInParameter("@CompanyName", SqlDbType.VarChar, company.Name);
                    command.AddInParameter("@CsrID", SqlDbType.VarChar, company.Csr);
                    command.AddInParameter("@Username", SqlDbType.VarChar, adminUsername);
                    // The digest is sent as Image here, whereas CreateCompanyAccount sends it as
                    // Binary.
                    command.AddInParameter("@Password", SqlDbType.Image, adminPasswordBytes);
                    command.AddOutParameter("@Success", SqlDbType.Int, 4);
                    command.AddOutParameter("@OfficeID", SqlDbType.Int, 4);
                    command.AddOutParameter("@CompanyID", SqlDbType.Int);

                    DBEncore.ExecuteNonQuery(command);

                    Utility.GetSafeInt(command.GetParameterValue("Success"));
                    // officeID and companyID from this call feed every later step: the office
                    // setup, each user insert, and the event.
                    officeID = Utility.GetSafeInt(command.GetParameterValue("OfficeID"));
                    companyID = Utility.GetSafeInt(command.GetParameterValue("CompanyID"));
                }

                // Insert the associated office (there is only one)
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertCompanySetup"))
                {
                    command.AddInParameter("@UserName", SqlDbType.VarChar, adminUsername);
                    // The setup person always gets the fixed first name "initial" and last name
                    // "admin".
                    command.AddInParameter("@FirstName", SqlDbType.VarChar, "initial");
                    command.AddInParameter("@LastName", SqlDbType.VarChar, "admin");
                    command.AddInParameter("@CompanyTypeID", SqlDbType.SmallInt, (short)company.Type);
                    command.AddInParameter("@OfficeID", SqlDbType.Int, officeID);
                    // Only Offices[0] is read, so any further offices are not stored; an empty
                    // Offices list throws here and rolls back the company insert above.
                    command.AddInParameter("@OfficeTypeID", SqlDbType.SmallInt, (short)company.Offices[0].Type);
                    command.AddInParameter("@OfficeName", SqlDbType.VarChar, company.Offices[0].Name);
                    command.AddInParameter("@Address1", SqlDbType.VarChar, company.Offices[0].Address.Street1);
                    command.AddInParameter("@Address2", SqlDbType.VarChar, company.Offices[0].Address.Street2);
                    command.AddInParameter("@City", SqlDbType.VarChar, company.Offices[0].Address.City);
                    command.AddInParameter("@State", SqlDbType.VarChar, company.Offices[0].Address.State);
                    command.AddInParameter("@Country", SqlDbType.VarChar, company.Offices[0].Address.Country);
                    command.AddInParameter("@PostalCode", SqlDbType.VarChar, company.Offices[0].Address.PostalCode);
                    // Phone and fax are looked up by contact-method type on the office's
                    // ContactMethods.
                    command.AddInParameter("@WorkPhone", SqlDbType.VarChar, company.Offices[0].ContactMethods.GetValue(ContactMethodTypes.WorkPhone));
                    command.AddInParameter("@Fax", SqlDbType.VarChar, company.Offices[0].ContactMethods.GetValue(ContactMethodTypes.FaxNumber));
                    command.AddInParameter("@TimeZoneID", SqlDbType.SmallInt, company.Offices[0].TimeZone.Id);
                    // The LCID argument is stored as the office's @LanguageCode.
                    command.AddInParameter("@LanguageCode", SqlDbType.Int, LCID);
                    DBEncore.ExecuteNonQuery(command);
                }

                // Insert each user to the company
                foreach (UserPersonProfile profile in users)
                {
                    byte[] userPasswordBytes;
                    using (SHA1 sha1 = SHA1.Create())
                    {
                        // Each user's password is hashed the same way as the admin's; a null
                        // Password throws and rolls back the whole account, including users
                        // already inserted.
                        userPasswordBytes = sha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes(profile.Password));
                    }

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertUserFromProfile"))
                    {
                        // @Username is the admin performing the insert, while @NewUsername is the
                        // user being added.
                        command.AddInParameter("@Username", SqlDbType.VarChar, adminUsername);
                        command.AddInParameter("@NewUsername", SqlDbType.VarChar, profile.Username);
                        command.AddInParameter("@password", SqlDbType.Image, userPasswordBytes);
                        command.AddInParameter("@FirstName", SqlDbType.VarChar, profile.WhoAmI.FirstName);
                        command.AddInParameter("@LastName", SqlDbType.VarChar, profile.WhoAmI.LastName);
                        command.AddInParameter("@Title", SqlDbType.VarChar, profile.WhoAmI.Title);
                        command.AddInParameter("@Email", SqlDbType.VarChar, profile.WhoAmI.ContactMethods.GetValue(ContactMethodTypes.Email));
                        command.AddInParameter("@OfficeID", SqlDbType.Int, officeID);
                        // Only UserStatus.Inactive maps to Deleted=true; every other status stores
                        // false.
                        command.AddInParameter("@Deleted", SqlDbType.Bit, profile.Status == UserStatus.Inactive ? true : false);
                        // Every user inserted here starts with Locked set to 1.
                        command.AddInParameter("@Locked", SqlDbType.Bit, 1);
                        command.AddInParameter("@companyID", SqlDbType.Int, companyID);
                        command.AddOutParameter("@userExists", SqlDbType.TinyInt, 1);
                        command.AddOutParameter("@PersonID", SqlDbType.Int, 4);
                        DBEncore.ExecuteNonQuery(command);
                        // A userExists value of 0 means a new row was created; any other value
                        // means the name was taken, and that user is skipped without roles and
                        // without an error.
                        bool createSucceeded = Utility.GetSafeInt(command.GetParameterValue("userExists")) == 0;
                        if (createSucceeded)
                        {
                            // The new person ID is written back into the caller's profile, so the
                            // profile passed to SetPersonRoles carries it.
                            profile.WhoAmI.Id = Utility.GetSafeInt(command.GetParameterValue("PersonID"));

                            // A fresh UserDataAccess is created and disposed for each new user.
                            using (UserDataAccess userDataAccess = new UserDataAccess())
                            {
                                userDataAccess.SetPersonRoles(profile);
                            }
                        }
                    }
                }
                // Reached only after every user has been processed, so a failure in any step
                // leaves nothing committed.
                DBEncore.CommitTransaction();

                // Notify Subscribers
                OnOfficeCreated(companyID, officeID);
            }
            catch (System.Exception ex)
            {
                // Rolls back the company, office setup and user inserts made on this transaction.
                DBEncore.RollbackTransaction();

                // The inner message is appended straight after the text with no separator, and the
                // original exception is also kept as the inner exception.
                throw new EncoreSystemException("Could not create referral account" + ex.Message.ToString(), ex);
            }

            return companyID;
        }

        /// <summary>
        /// Sends the two seeds to the procedure and writes the sold-to and ship-to IDs it returns
        /// into company, replacing its current values; the method has no return value.
        /// </summary>
        public void GetUniqueSoldToShipTo(Company company, string soldToSeed, string shipToSeed)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetUniqueSoldToShipTo"))
                {
                    command.AddInParameter("@SoldToSeed", SqlDbType.NVarChar, soldToSeed);
                    command.AddInParameter("@ShipToSeed", SqlDbType.NVarChar, shipToSeed);
                    // Both outputs are declared with a size of 10, which caps the returned IDs at
                    // 10 characters.
                    command.AddOutParameter("@SoldToCompanyID", SqlDbType.NVarChar, 10);
                    command.AddOutParameter("@ShipToCompanyID", SqlDbType.NVarChar, 10);

                    DBEncore.ExecuteNonQuery(command);

                    company.SoldToCompanyId = Utility.GetSafeString(command.GetParameterValue("@SoldToCompanyID"));
                    company.ShipToCompanyId = Utility.GetSafeString(command.GetParameterValue("@ShipToCompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                // throw our custom exception type
                throw new DataAccessException("Could not get unique soldto/shipto for " + soldToSeed, ex);
            }
        }

        /// <summary>
        /// Looks up a stored creation result by its ID and pass phrase; the output is declared as
        /// NVarChar with a size of 8000, which caps the length of the returned text.
        /// </summary>
        public string GetReferralAccountCreationResult(int resultId, string passPhrase)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetReferralAccountCreationResult"))
                {
                    command.AddInParameter("@CreationID", SqlDbType.Int, resultId);
                    command.AddInParameter("@PassPhrase", SqlDbType.NVarChar, passPhrase);
                    command.AddOutParameter("@ReferralAccountCreationResult", SqlDbType.NVarChar, 8000);

                    DBEncore.ExecuteNonQuery(command);

                    // Returning from inside the using block still disposes the command before the
                    // method exits.
                    return Utility.GetSafeString(command.GetParameterValue("@ReferralAccountCreationResult"));
                }
            }
            catch (System.Exception ex)
            {
                // throw our custom exception type
                throw new DataAccessException("Could not retrieve referral account creation result", ex);
            }
        }

        /// <summary>
        /// Stores a result text under a pass phrase and initial username;
        /// GetReferralAccountCreationResult reads such results back by creation ID and pass phrase.
        /// </summary>
        public void InsertReferralAccountCreationResult(string passPhrase, string initialUsername, string refResult)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertReferralAccountCreationResult"))
                {
                    command.AddInParameter("@PassPhrase", SqlDbType.NVarChar, passPhrase);
                    command.AddInParameter("@InitialUsername", SqlDbType.NVarChar, initialUsername);
                    command.AddInParameter("@ReferralAccountCreationResult", SqlDbType.NVarChar, refResult);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                // throw our custom exception type
                throw new DataAccessException("Could not insert referral account creation result", ex);
            }
        }

        public IDbConnection GetConnection()
        {
            throw new NotImplementedException("RIAdminDataAccess.GetConnection not implemented.");
        }

        #endregion
        
        /// <summary>
        /// Resolves both data-access objects by name from DIContext on each call, converts the
        /// integer IDs to GUIDs and publishes one event. Both callers run it inside their try, so
        /// an exception here reaches their catch blocks and is rethrown wrapped.
        /// </summary>
        private void OnOfficeCreated( int companyId, int officeId )
        {
            // The casts throw InvalidCastException if the registered object does not implement the
            // expected interface.
            IAppConfigDataAccess appConfigDataAccess = ( IAppConfigDataAccess ) DIContext.GetObject( "AppConfigDataAccess" );
            IOfficeDataAccess officeDataAccess       = ( IOfficeDataAccess ) DIContext.GetObject( "OfficeDataAccess" );

            Guid officeGuid  = officeDataAccess.GetOfficeGuidById( officeId );
            Guid companyGuid = appConfigDataAccess.GetCompanyGuidById( companyId );

            // The event takes the company GUID first and the office GUID second.
            EventPublisher.Publish( new OfficeCreatedEvent( companyGuid, officeGuid ) );
        }

        /// <summary>
        /// Has a private setter and is assigned only in the constructor.
        /// </summary>
        private IEventPublisher EventPublisher { get; set; }
    }
}
