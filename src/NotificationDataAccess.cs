using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// This is the Notification data access piece that will handle all notification data on the Encore Server.
    /// </summary>
    public class NotificationDataAccess : DALBase, INotificationDataAccess
    {
        #region Methods

        #region Public Methods

        /// <summary>
        /// Retrieves the notification information associated with a patient.
        /// </summary>
        /// <param name="patientID">
        /// The patient id that the notifications are associated with.
        /// </param>
        /// <param name="notificationCategory"></param>
        /// <returns>
        /// List of patient notifications.
        /// </returns>
        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient( int patientID, NotificationCategory notificationCategory )
        {
            // The unpaged overload asks for page 1 with Int32.MaxValue results per page, so every
            // notification comes back on one page, newest first. The page count it gets back is
            // thrown away.
            var pageCount = 1;
            return GetNotificationsByPatient(patientID, notificationCategory, 1, Int32.MaxValue, "DateCreated", "Descending", out pageCount);
        }

        /// <summary>
        /// Retrieves the paged notification counts associated with a patient.
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="notificationCategory"></param>
        /// <param name="page"></param>
        /// <param name="resultsPerPage"></param>
        /// <param name="orderBy"></param>
        /// <param name="sortOrder"></param>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientID, NotificationCategory notificationCategory, int page,
                                                                                  int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            pageCount = 1;
            DataTable dt = null;
            IList<AccessLevelCarrier<PatientNotification>> notifications = null;

            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "GetNotificationsByPatient" ) )
                {
                    command.AddInParameter( "@Username", SqlDbType.NVarChar, Username );
                    command.AddInParameter( "@PatientID", SqlDbType.Int, patientID );
                    command.AddInParameter("@Page", SqlDbType.Int, page);
                    command.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    command.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    command.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
                    command.AddOutParameter("@PageCount", SqlDbType.Int, 4 );
                    // With NotificationCategory.None the parameter is left out altogether, so the
                    // procedure gets no category value rather than a zero.
                    if ( notificationCategory != NotificationCategory.None )
                    {
                        command.AddInParameter( "@NotificationCategoryID", SqlDbType.Int, notificationCategory );
                    }
                    dt = DBEncore.GetDataTable( command );
                    notifications = GetNotificationsWithAccessLevels( dt );
                    // The output parameter is read only after the result table has been filled.
                    // Output values are only dependable once the result set has been fully
                    // consumed.
                    pageCount = Utility.GetSafeInt(command.GetParameterValue("PageCount"));
                }
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not retrieve notifications for patient " + patientID, e );
            }

            return notifications;
        }

        /// <summary>
        /// Returns a list of the notifications associated with a user.
        /// </summary>
        /// <param name="username">
        /// The user that the notifications are associated with.
        /// </param>
        /// <param name="notificationCategory"></param>
        /// <param name="sType"></param>
        /// <returns>
        /// List of notifications.
        /// </returns>
        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByUser(string username, NotificationCategory notificationCategory, PatientSearchType sType)
        {
            ArgumentValidator.CheckForEmptyString( username, "username" );

            IList<AccessLevelCarrier<PatientNotification>> notifications = null;

            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "GetNotificationsByUser" ) )
                {
                    command.AddInParameter( "@username", SqlDbType.NVarChar, username );
                    command.AddInParameter("@SearchType", SqlDbType.NVarChar, sType.ToString());
                    if (notificationCategory != NotificationCategory.None)
                    {
                        command.AddInParameter("@NotificationCategoryID", SqlDbType.Int, notificationCategory);
                    }
                    using ( DataTable dt = DBEncore.GetDataTable( command ) )
                    {
                        notifications = GetNotificationsWithAccessLevels( dt );
                    }
                }
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not retrieve notifications for user " + username, e );
            }

            return notifications;
        }

        /// <summary>
        /// This returns the counts for each notifications that are associated with the patients associated with a user. This 
        /// is different in that the accumulation of the counts are handled in the database. A Patient Notification is returned
        /// with only one notification associated with it which defines where the count is from.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="sType"></param>
        /// <param name="notificationCategory"></param>
        /// <param name="page"></param>
        /// <param name="resultsPerPage"></param>
        /// <param name="orderBy"></param>
        /// <param name="sortOrder"></param>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationCountsByUser(string username, PatientSearchType sType, 
            NotificationCategory notificationCategory, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            pageCount = 1;
            ArgumentValidator.CheckForEmptyString(username, "username");
            IList<AccessLevelCarrier<PatientNotification>> notifications = null;
            try
            {
                // This query runs against DBCache rather than DBEncore, which is why that
                // connection is disconnected in the finally block.
                using (ISqlCommandWrapper command = DBCache.CreateCommand("GetNotificationCountsByUser"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    command.AddInParameter("@SearchType", SqlDbType.NVarChar, sType.ToString());
                    // Unlike the other user queries, the category is always passed here, even when
                    // it is None.
                    command.AddInParameter("@NotificationCategoryID", SqlDbType.Int, notificationCategory);
                    command.AddInParameter("@Page", SqlDbType.Int, page);
                    command.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    command.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    command.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
                    command.AddOutParameter("@PageCount", SqlDbType.Int, 4);

                    using (IDataReader reader = DBCache.GetDataReader(command))
                    {
                        notifications = GetNotificationCountsWithAccessLevels(reader);
                    }
                    // This runs after the reader's using block has closed the reader. ADO.NET
                    // fills in output parameters only once the reader is closed, so this line must
                    // stay below that block.
                    pageCount = Utility.GetSafeInt(command.GetParameterValue("PageCount"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve notifications counts for user " + username, e);
            }
            finally
            {
                // Disconnect runs on success and on failure alike, so the cache connection is
                // released even when the query throws.
                DBCache.Disconnect();
            }

            return notifications;
        }

        /// <summary>
        /// Builds the list of notifications with their access levels from the rows of a data table.
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private IList<AccessLevelCarrier<PatientNotification>> GetNotificationsWithAccessLevels(DataTable dt)
        {
            // Each row becomes one carrier that pairs the notification with the access level the
            // procedure computed for that row.
            ArgumentValidator.CheckForNullReference( dt, "dt" );
            IList<AccessLevelCarrier<PatientNotification>> notifications = new List<AccessLevelCarrier<PatientNotification>>();
            PatientNotification notification = null;
            AccessLevelCarrier<PatientNotification> accessLevelCarrier = null;
            try
            {
                //This SP is used in 3 cases - Days since last contact - Flash Info, Home Page and Alerts Tab
                //For the Days since last contact - Flash Info, the AccessLevel for all the settings will be 'None'
                //because it depends on the permissions to the users to view the patients that we return back
                //On the Home Page and Alerts Tab the AccessLevel is evaluated and the person can
                //only view specific settings for the patient
                foreach ( DataRow dr in dt.Rows )
                {
                    notification = new PatientNotification();
                    // The integer is cast straight to AccessLevelTypes. A value with no matching
                    // member still casts without error.
                    var accessLevelID = (AccessLevelTypes)Utility.GetSafeInt( dr[ "AccessLevelID" ] );

                    accessLevelCarrier = new AccessLevelCarrier<PatientNotification>( notification, accessLevelID );
                    notification.ID = Utility.GetSafeInt( dr[ "NotificationID" ] );
                    notification.Type = (NotificationType)Utility.GetSafeInt( dr[ "NotificationTypeID" ] );
                    notification.DateCreated = Utility.GetSafeDateTime( dr[ "NotificationDateCreated" ] );
                    notification.EffectiveDateRangeStart = Utility.GetSafeNullableDateTime( dr[ "EffectiveDateRangeStart" ] );
                    notification.EffectiveDateRangeEnd = Utility.GetSafeNullableDateTime( dr[ "EffectiveDateRangeEnd" ] );
                    notification.Data = Utility.GetSafeString( dr[ "NotificationText" ] );
                    notification.Patient.DmeOffice.ParentCompany.Id = Utility.GetSafeInt( dr[ "PatientCompanyID" ] );
                    notification.Patient.AssociatedPerson.Id = Utility.GetSafeInt( dr[ "PatientID" ] );
                    notification.Patient.AssociatedPerson.GUID = Utility.GetSafeGuid( dr[ "PersonGUID" ] );
                    notification.Patient.AssociatedPerson.FirstName = Utility.GetSafeString( dr[ "FirstName" ] );
                    notification.Patient.AssociatedPerson.LastName = Utility.GetSafeString( dr[ "LastName" ] );
                    notification.Patient.AssociatedPerson.MiddleName = Utility.GetSafeString( dr[ "MiddleName" ] );
                    // The 'as' cast turns DBNull, or any value that is not a DateTime, into null
                    // instead of throwing.
                    notification.Patient.SetupDate = dr[ "DateCreated" ] as DateTime?;
                    notification.Patient.AssociatedPerson.ContactMethods.Add( new ContactMethodData( ContactMethodTypes.HomePhone,
                                                                                                      Utility.GetSafeString( dr[ "HomePhone" ] ) ) );
                    // Not every procedure that feeds this method returns CompanyName or
                    // NotificationCategoryID. These columns are read only when they are present,
                    // so the same mapper works for all of those result sets.
                    if (dr.Table.Columns.Contains("CompanyName"))
                    {
                        notification.Patient.AssociatedPerson.PersonsOffice.ParentCompany.Name =
                            Utility.GetSafeString(dr["CompanyName"]);
                    }
                    if (dr.Table.Columns.Contains("NotificationCategoryID"))
                    {
                        // Enum.Parse on a numeric string also accepts numbers that match no
                        // defined member. A missing value reads as 0 through GetSafeInt.
                        notification.Category = (NotificationCategory)Enum.Parse(typeof(NotificationCategory), 
                            Utility.GetSafeInt(dr["NotificationCategoryID"]).ToString());
                    }
                    // Compliance is displayed only for Compliance-type notifications in this list.
                    notification.DisplayCompliance = notification.Type == NotificationType.Compliance;

                    // If this is a message notification, only show notifications where the notification's user company
                    // and sleep physician's company are the same  
                    // (it's possible that the patient assignment to the sleep physician has changed after the message was sent)
                    if (notification.Type == NotificationType.Message)
                    {
                        // Both company IDs read 0 when null, so a row with neither company set
                        // still counts as a match.
                        var userCompanyID = Utility.GetSafeInt(dr["UserCompanyID"]);
                        var sleepPhysicianCompanyId = Utility.GetSafeInt(dr["SleepDrCompanyID"]);
                        if (userCompanyID == sleepPhysicianCompanyId)
                        {
                            notifications.Add(accessLevelCarrier);
                        }
                    }
                    else
                    {
                        // Every non-message notification is kept whatever the company IDs are.
                        // Only message notifications go through the company check.
                        notifications.Add(accessLevelCarrier);    
                    }

                }
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not create notification list", e );
            }
            return notifications;
        }

        /// <summary>
        /// Builds the list of notification counts with their access levels from a data reader.
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private IList<AccessLevelCarrier<PatientNotification>> GetNotificationCountsWithAccessLevels(IDataReader dr)
        {
            // Each reader row holds per-category counts for one patient. The row becomes a single
            // notification whose flags say which categories have at least one alert.
            ArgumentValidator.CheckForNullReference(dr, "dr");
            IList<AccessLevelCarrier<PatientNotification>> notifications = new List<AccessLevelCarrier<PatientNotification>>();
            PatientNotification notification = null;
            AccessLevelCarrier<PatientNotification> accessLevelCarrier = null;
            try
            {
                //This SP is used in 3 cases - Days since last contact - Flash Info, Home Page and Alerts Tab
                //For the Days since last contact - Flash Info, the AccessLevel for all the settings will be 'None'
                //because it depends on the permissions to the users to view the patients that we return back
                //On the Home Page and Alerts Tab the AccessLevel is evaluated and the person can
                //only view specific settings for the patient
                while ( dr.Read() )
                {
                    notification = new PatientNotification();
                    AccessLevelTypes accessLevelID = (AccessLevelTypes)Utility.GetSafeInt(dr["AccessLevelID"]);

                    accessLevelCarrier = new AccessLevelCarrier<PatientNotification>(notification, accessLevelID);
                    // In count rows the notification ID holds the patient ID, because a row stands
                    // for a patient rather than a single notification.
                    notification.ID = Utility.GetSafeInt(dr["PatientID"]);
                    notification.Patient.DmeOffice.ParentCompany.Id = Utility.GetSafeInt(dr["PatientCompanyID"]);
                    notification.Patient.AssociatedPerson.Id = Utility.GetSafeInt(dr["PatientID"]);
                    notification.Patient.AssociatedPerson.GUID = Utility.GetSafeGuid(dr["PersonGUID"]);
                    notification.Patient.AssociatedPerson.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    notification.Patient.AssociatedPerson.LastName = Utility.GetSafeString(dr["LastName"]);
                    notification.Patient.AssociatedPerson.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                    notification.Patient.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.HomePhone,
                                                                                                      Utility.GetSafeString(dr["HomePhone"])));
                    notification.Patient.AssociatedPerson.PersonsOffice.ParentCompany.Name = Utility.GetSafeString(dr["CompanyName"]);
                    notification.Patient.SetupDate = dr["DateCreated"] as DateTime?;
                    var userCompanyID = Utility.GetSafeInt(dr["UserCompanyID"]);
                    var sleepPhysicianCompanyId = Utility.GetSafeInt(dr["SleepDrCompanyID"]);

                    // only display notifications to companies owned by the patient if it is an associated DME
                    // Otherwise, the notifications would get rolled up to the Sleep Dr company, and display in queries, etc.
                    // for example, the alert counts for someone supporting patients of multiple DME companies.
                    // This was rolling up the counts for all of the patients to a specific one, and showing in the Dashboard and Patient List
                    // and Alerts in the Ticker are being brough in through these stored procedures
                    if (userCompanyID == notification.Patient.DmeOffice.ParentCompany.Id)
                    {
                        if (Utility.GetSafeInt(dr["HealthNotificationCount"]) > 0)
                        {
                            notification.HealthFlag = true;
                        }
                        if (Utility.GetSafeInt(dr["UsageNotificationCount"]) > 0)
                        {
                            notification.UsageFlag = true;
                            // Usage alerts also switch on the compliance display.
                            notification.DisplayCompliance = true;
                        }
                        if (Utility.GetSafeInt(dr["RxNotificationCount"]) > 0)
                        {
                            notification.PrescriptionFlag = true;
                        }
                        if (Utility.GetSafeInt(dr["DeviceNotificationCount"]) > 0)
                        {
                            notification.DeviceFlag = true;
                        }
                        if (Utility.GetSafeInt(dr["QuestionnaireNotificationCount"]) > 0)
                        {
                            notification.QuestionnaireFlag = true;
                        }
                        if (Utility.GetSafeInt(dr["CMSNotificationCount"]) > 0)
                        {
                            notification.CMSComplianceAchievedFlag = true;
                        }
                        if (Utility.GetSafeInt(dr["OximetryNotificationCount"]) > 0)
                        {
                            notification.OximetryDataAvailableFlag = true;
                        }
                    }

                    // determine if there are any message notifications, first examing the notification company checking the notifications to the MessageClinician
                    if (Utility.GetSafeInt(dr["MessageClinicianNotificationCount"]) > 0 && userCompanyID == notification.Patient.DmeOffice.ParentCompany.Id
                        || Utility.GetSafeInt(dr["MessagePhysicianNotificationCount"]) > 0 && userCompanyID == sleepPhysicianCompanyId)
                    {
                        notification.MessageFlag = true;
                    }

                    // Patients with no flag set are dropped. A page can therefore hold fewer than
                    // resultsPerPage entries, while the page count still comes from the procedure.
                    if (notification.HealthFlag || notification.UsageFlag || notification.PrescriptionFlag ||
                        notification.DeviceFlag || notification.QuestionnaireFlag || notification.CMSComplianceAchievedFlag
                        || notification.MessageFlag || notification.OximetryDataAvailableFlag)
                    {
                        notifications.Add(accessLevelCarrier);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not create notification counts list", e);
            }
            return notifications;
        }

        /// <summary>
        /// Deletes the notification associated with a notification id.
        /// </summary>
        /// <param name="notificationID">
        /// The notification id.
        /// </param>
        public void DeleteNotification( int notificationID )
        {
            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "DeleteNotification" ) )
                {
                    command.AddInParameter( "@Username", SqlDbType.NVarChar, Username );
                    command.AddInParameter( "@NotificationID", SqlDbType.Int, notificationID );
                    DBEncore.ExecuteNonQuery( command );
                }
                // LastMyDayAction is stamped only after the command succeeds. A failed delete
                // leaves it unchanged.
                LastMyDayAction = DateTime.UtcNow;
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not delete notification " + notificationID, e );
            }
        }

        ///<summary>
        /// Deletes the notifications.
        ///</summary>
        ///<param name="ids">The ids.</param>
        public void DeleteNotifications(IList<int> ids)
        {
            // The ID table is built outside the try, so an error while building it is not wrapped
            // in DataAccessException.
            DataTable udtIDS = Utility.GetTableFromIDS(ids, "NotificationIDs", "ID");
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteNotificationsBULK"))
                {
                    // The IDs go in one call as a dbo.GenIDs table-valued parameter rather than
                    // one call per ID.
                    command.AddInParameter("@NotificationIDs", "dbo.GenIDs", udtIDS);
                    DBEncore.ExecuteNonQuery(command);
                }
                LastMyDayAction = DateTime.UtcNow;
            }
            catch (System.Exception e)
            {
                // The IDs are joined inside their own guarded block, so a failure while building
                // the message cannot replace the exception being reported. If the join fails, the
                // message simply carries no IDs.
                string notificationIDs = string.Empty;
                try
                {
                    notificationIDs = string.Join(";", ids.Select(id => id.ToString()).ToArray());
                }
                catch
                {
                }
                // The original exception's text is appended to the message string rather than
                // passed along as an inner exception.
                throw new DataAccessException("Could not delete notifications. Notification IDs were : " + notificationIDs + e);
            }
        }

        /// <summary>
        /// Toggles the acknowledgement of a notification
        /// </summary>
        /// <param name="userName">
        /// The user that was involved in the interaction.
        /// </param>
        /// <param name="companyID">
        /// The company id of the user.
        /// </param>
        /// <param name="notificationID">
        /// The notificationID associated with the notification.
        /// </param>
        public void AcknowledgeNotification( string userName, int companyID, int notificationID )
        {
            try
            {
                // The procedure takes the user and the company together with the notification, so
                // the acknowledgement is recorded for that user and company.
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "UpdateAcknowledgementByNotificationID" ) )
                {
                    command.AddInParameter( "@Username", SqlDbType.NVarChar, userName );
                    command.AddInParameter( "@CompanyID", SqlDbType.Int, companyID );
                    command.AddInParameter( "@NotificationID", SqlDbType.Int, notificationID );
                    DBEncore.ExecuteNonQuery( command );
                }
                LastMyDayAction = DateTime.UtcNow;
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not acknowledge notification " + notificationID, e );
            }
        }

        /// <summary>
        /// Retrieves the notifications types
        /// </summary>
        /// <param name="notificationEvents">The notification event types</param>
        /// <returns>List of types for the specified events</returns>
        public List<NotificationType> GetNotificationTypesByEvent( NotificationEvent notificationEvents )
        {
            var notifications = new List<NotificationType>();
            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "GetNotificationTypesByEvent" ) )
                {
                    // The parameter is added once with 0 and then reassigned for each event, so
                    // the same command runs once for every flag that is set.
                    command.AddInParameter( "@NotificationEventID", SqlDbType.Int, 0 );
                    foreach (object val in Enum.GetValues(typeof(NotificationEvent)))
                    {
                        // NotificationEvent is treated as a flags enum. None is 0, so it always
                        // masks to None and never runs a query. A type linked to several selected
                        // events is added once per event, because the list is not deduplicated.
                        if ((notificationEvents & (NotificationEvent) val) != NotificationEvent.None)
                        {
                            command.SetParameterValue("@NotificationEventID", (int) val);
                            // Each reader is disposed before the next run, because the shared
                            // command cannot have two open readers at once.
                            using (var reader = DBEncore.GetDataReader(command))
                            {
                                while (reader.Read())
                                {
                                    var nType = (NotificationType) Utility.GetSafeInt(reader["NotificationTypeID"]);
                                    notifications.Add(nType);
                                }
                            }
                        }
                    }
                }  
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not retrieve notification types for specified event", e );
            }
            finally
            {
                // Disconnect runs even when a loop iteration throws.
                DBEncore.Disconnect();
            }
            
            return notifications;
        }


        public void GetNotificationDetails(Notification notification)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetNotificationDetails"))
                {
                    command.AddInParameter("@NotificationTypeID", SqlDbType.Int, (int)notification.Type);
                    
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        // When no row comes back, the passed notification is left unchanged. Only
                        // the first row is used.
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];
                            // This method fills in the caller's object rather than returning a new
                            // one.
                            notification.Type = (NotificationType)Utility.GetSafeInt(dr["NotificationTypeID"]);
                            notification.Reason = (NotificationEvent)Utility.GetSafeInt(dr["NotificationEventID"]);
                            notification.Category = (NotificationCategory)Utility.GetSafeInt(dr["NotificationCategoryID"]);
                        }
                    }
                }  
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not retrieve notification detail information", e );
            }
        }

        ///<summary>
        /// Inserts the notification.
        ///</summary>
        ///<param name="notification">The notification.</param>
        public void InsertNotification(PatientNotification notification)
        {
            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "InsertNotification" ) )
                {
                    command.AddInParameter( "@Username", SqlDbType.NVarChar, Username );
                    command.AddInParameter( "@PatientID", SqlDbType.Int, notification.Patient.AssociatedPerson.Id );
                    command.AddInParameter( "@NotificationTypeID", SqlDbType.Int, notification.Type );
                    command.AddInParameter( "@NotificationText", SqlDbType.NVarChar, notification.Data );
                    command.AddInParameter( "@EffectiveDateRangeStart", SqlDbType.Date, notification.EffectiveDateRangeStart);
                    command.AddInParameter( "@EffectiveDateRangeEnd", SqlDbType.Date, notification.EffectiveDateRangeEnd);
                    // The procedure generates the new ID and creation date, and they are copied
                    // back onto the passed object after execution.
                    command.AddOutParameter( "@NotificationID", SqlDbType.Int, 4 );
                    command.AddOutParameter( "@DateCreated", SqlDbType.DateTime, 4 );
                    DBEncore.ExecuteNonQuery(command);
                    notification.ID = Utility.GetSafeInt(command.GetParameterValue("NotificationID"));
                    notification.DateCreated = Utility.GetSafeDateTime(command.GetParameterValue("DateCreated"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException( "Could not insert notification", e );
            }
        }

        public void InsertNotifications(IEnumerable<Notification> notifications, int companyID)
        {
            try
            {
                // audit counts only the rows actually added. The procedure is called only when at
                // least one notification has a supported category, so an empty or all-invalid
                // input makes no database call.
                int audit = 0;
                using (var data = new DataTable("udtNotificationData"))
                {
                    // The column order must match dbo.udtNotificationData, because Rows.Add fills
                    // the columns by position.
                    data.Columns.Add("CompanyID", typeof(int));
                    data.Columns.Add("PatientID", typeof(int));
                    data.Columns.Add("NotificationCategoryID", typeof(int));
                    data.Columns.Add("NotificationTypeID", typeof(int));
                    data.Columns.Add("NotificationText", typeof(string));
                    data.Columns.Add("EffectiveDateRangeStart", typeof(DateTime));
                    data.Columns.Add("EffectiveDateRangeEnd", typeof(DateTime));

                    foreach (var notification in notifications)
                    {
                        // With bulk inserts, we need to insert the proper notification type based on the notification category
                        // discovered during the modem notification rules evaluations
                        switch (notification.Category)
                        {
                            case NotificationCategory.Patient:
                            // The cast goes through object because the loop variable is typed as
                            // Notification. A Patient-category item that is not a
                            // PatientNotification throws InvalidCastException, which is wrapped
                            // below and aborts the whole batch.
                            data.Rows.Add(companyID, ((PatientNotification)(object)notification).Patient.AssociatedPerson.Id
                                , notification.Category, notification.Type, notification.Data, notification.EffectiveDateRangeStart, notification.EffectiveDateRangeEnd);
                            audit++;
                            break;
                            case NotificationCategory.DME:
                            // DME notifications belong to the company alone, so PatientID is left
                            // null.
                            data.Rows.Add(companyID, null // no patient id
                                , notification.Category, notification.Type, notification.Data, notification.EffectiveDateRangeStart, notification.EffectiveDateRangeEnd);
                            audit++;
                            break;
                            case NotificationCategory.Physician:
                            data.Rows.Add(companyID, ((PhysicianNotification)(object)notification).PatientId
                                , notification.Category, notification.Type, notification.Data, notification.EffectiveDateRangeStart, notification.EffectiveDateRangeEnd);
                            audit++;
                            break;
                            // Items with any other category, None included, are logged and skipped
                            // rather than failing the batch.
                            default:
                            // invalid category
                            Log.LogWarn("Invalid notification category: " + notification.Category, GetType());
                            break;
                        }
                    } // end foreach
                    if (audit > 0)
                    {
                        using (var command = DBEncore.CreateCommand("InsertNotifications"))
                        {
                            // Every row goes in one call, and each row carries the companyID
                            // passed in rather than a company of its own.
                            command.AddInParameter("@tblNotifications", "dbo.udtNotificationData", data);
                            DBEncore.ExecuteNonQuery(command);
                        }
                    } // end of if for audit check.
                } // end of using
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert notifications", e);
            }
        }

        ///<summary>
        /// Inserts the notification.
        ///</summary>
        ///<param name="notification">The notification.</param>
        public void InsertNotification( CompanyNotification notification )
        {
            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "InsertNotification" ) )
                {
                    command.AddInParameter( "@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter( "@CompanyID", SqlDbType.Int, notification.CompanyID );
                    command.AddInParameter( "@NotificationTypeID", SqlDbType.Int, notification.Type );
                    command.AddInParameter( "@NotificationText", SqlDbType.NVarChar, notification.Data );
                    command.AddInParameter( "@EffectiveDateRangeStart", SqlDbType.Date, notification.EffectiveDateRangeStart);
                    command.AddInParameter( "@EffectiveDateRangeEnd", SqlDbType.Date, notification.EffectiveDateRangeEnd);
                    command.AddOutParameter( "@NotificationID", SqlDbType.Int, 4 );
                    // Unlike the patient and physician overloads, the DateCreated output parameter
                    // here is declared without a size.
                    command.AddOutParameter( "@DateCreated", SqlDbType.DateTime );
                    DBEncore.ExecuteNonQuery(command);
                    notification.ID = Utility.GetSafeInt(command.GetParameterValue("NotificationID"));
                    notification.DateCreated = Utility.GetSafeDateTime(command.GetParameterValue("DateCreated"));
                }
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not insert notification", e );
            }
        }

        ///<summary>
        /// Inserts a notification for a clinician to view.
        ///</summary>
        ///<param name="notification">The notification.</param>
        public void InsertNotification( PhysicianNotification notification )
        {
            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "InsertNotification" ) )
                {
                    command.AddInParameter( "@Username", SqlDbType.NVarChar, Username );
                    command.AddInParameter( "@PatientID", SqlDbType.Int, notification.PatientId );
                    command.AddInParameter( "@NotificationTypeID", SqlDbType.Int, notification.Type );
                    command.AddInParameter( "@NotificationText", SqlDbType.NVarChar, notification.Data );
                    command.AddInParameter( "@EffectiveDateRangeStart", SqlDbType.Date, notification.EffectiveDateRangeStart);
                    command.AddInParameter( "@EffectiveDateRangeEnd", SqlDbType.Date, notification.EffectiveDateRangeEnd);
                    command.AddOutParameter( "@NotificationID", SqlDbType.Int, 4 );
                    command.AddOutParameter( "@DateCreated", SqlDbType.DateTime, 4 );
                    DBEncore.ExecuteNonQuery(command);
                    notification.ID = Utility.GetSafeInt(command.GetParameterValue("NotificationID"));
                    notification.DateCreated = Utility.GetSafeDateTime(command.GetParameterValue("DateCreated"));
                }
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not insert notification", e );
            }
        }

        /// <summary>
        /// Retrieves the paged modem notifications based on a searchType searchValue.
        /// </summary>
        /// <param name="username">
        /// The user name.
        /// </param>
        /// <param name="companyID">
        /// The company id.
        /// </param>
        /// <param name="pageNumber">
        /// The requested page number.
        /// </param>
        /// <param name="pageSize">
        /// The size/max number of rows of each page.
        /// </param>
        /// <param name="searchType">
        /// The name of the column to filter the notifications by. See <see cref="ModemNotificationSearchType"/>
        /// </param>
        /// <param name="searchValue">
        /// The value of the column/searchType to match on the search.
        /// </param>
        /// <param name="dateSearchOperator">
        /// The operator for any searches on a date value.
        /// </param>
        /// <param name="sortOrder">
        /// The sort order of the results
        /// </param>
        /// <param name="sortColumn">
        /// The name of the column to order the notifications by.
        /// </param>
        /// <param name="totalNumberOfRecords">
        /// Output parameter for the total number of records returned by the matching search query ( ignoring the page size/max records parameter ).
        /// </param>
        /// <returns>
        /// List of notifications for the page subject to the searchType, sortOrder, sortColumn, searchValue and dateSearchOperator.
        /// </returns>
        public IList<CompanyNotification> GetModemNotificationsForCompanyByUser(string username, int companyID, int pageNumber, int pageSize, ModemNotificationSearchType searchType,
                                                    object searchValue, FilterFunction dateSearchOperator, SortOrder sortOrder, ModemNotificationsSortColumn sortColumn, out int totalNumberOfRecords)
        {
            var notifications = new List<CompanyNotification>();
            totalNumberOfRecords = 0;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetModemNotificationsByCompany"))
                {
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    // The company ID is sent as SmallInt, so it must lie within -32768 to 32767.
                    command.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    command.AddInParameter("@FilterColumn", SqlDbType.SmallInt, (int)searchType);
                    // The search value is sent as sql_variant so one parameter can carry whichever
                    // type the chosen filter column needs.
                    command.AddInParameter("@FilterValue", SqlDbType.Variant, searchValue);
                    command.AddInParameter("@DateOperator", SqlDbType.SmallInt, (int)dateSearchOperator);
                    command.AddInParameter("@OrderBy", SqlDbType.SmallInt, (int)sortColumn);
                    command.AddInParameter("@SortOrder", SqlDbType.SmallInt, (int)sortOrder);
                    command.AddInParameter("@CurrentPage", SqlDbType.Int, pageNumber);
                    command.AddInParameter("@PageSize", SqlDbType.Int, pageSize);

                    
                    // This output holds the total number of matching records across all pages, not
                    // just the rows on this page.
                    command.AddOutParameter("@TotalNumberOfRecords", SqlDbType.Int, 4);

                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            var notification = new CompanyNotification(Utility.GetSafeInt(row["CompanyId"]));
                            
                            notification.ID = Utility.GetSafeInt(row["NotificationID"]);
                            notification.Type = (NotificationType)Utility.GetSafeInt(row["NotificationTypeID"]);
                            notification.Category = (NotificationCategory)Utility.GetSafeInt(row["NotificationCategoryID"]);
                            notification.DateCreated = Utility.GetSafeDateTime(row["NotificationDateCreated"]);
                            // For modem notifications the Data field carries the EncoreID column
                            // rather than notification text.
                            notification.Data = Utility.GetSafeString(row["EncoreID"]);

                            notification.EffectiveDateRangeStart = Utility.GetSafeNullableDateTime(row["EffectiveDateRangeStart"]);
                            notification.EffectiveDateRangeEnd = Utility.GetSafeNullableDateTime(row["EffectiveDateRangeEnd"]);

                            notifications.Add(notification);
                        }
                    }

                    // The total is read after the table has been filled, once the output value is
                    // available.
                    totalNumberOfRecords = Utility.GetSafeInt(command.GetParameterValue("TotalNumberOfRecords"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("GetModemNotificationsForCompanyByUser: Could not retrieve notification detail information. Company ID was : " + CompanyID + "UserName was : " + username, e);
            }

            return notifications;
        }


        /// <summary>
        /// This returns the priority items that are associated with the patients associated with a user.
        /// </summary>
        /// <param name="username">
        /// The user name.
        /// </param>
        /// <param name="notificationCategory"></param>
        /// <param name="patientGroup"></param>
        /// <returns>
        /// List of Priority Items.
        /// </returns>
        public IList<PriorityItem> GetPriorityItemsByUser(string username, NotificationCategory notificationCategory, PatientSearchType patientGroup)
        {
            ArgumentValidator.CheckForEmptyString(username, "username");
            List<PriorityItem> priorityItems = new List<PriorityItem>();
            try
            {
                using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "GetNotificationsByUserAndType" ) )
                {
                    command.AddInParameter("@username", SqlDbType.NVarChar, username);
                    command.AddInParameter("@SearchType", SqlDbType.NVarChar, patientGroup.ToString());
                    if (notificationCategory != NotificationCategory.None)
                    {
                        // Here the category is sent as SmallInt, while the other queries send it
                        // as Int.
                        command.AddInParameter("@NotificationCategoryID", SqlDbType.SmallInt, notificationCategory);
                    }
                    using ( DataTable dt = DBEncore.GetDataTable( command ) )
                    {
                        // order by the Earliest Date so the patient stays at the top of the order list
                        if (dt != null)
                        {
                            using (DataView dv = new DataView(dt))
                            {
                                // The rows are sorted by creation date, oldest first, so the
                                // patient with the longest-standing alert stays at the top of the
                                // list.
                                dv.Sort = "NotificationDateCreated ASC";
                                using (DataTable sortedTable = dv.ToTable())
                                {
                                    //This SP is used in 3 cases - Days since last contact - Flash Info, Home Page and Alerts Tab
                                    //For the Days since last contact - Flash Info, the AccessLevel for all the settings will be 'None'
                                    //because it depends on the permissions to the users to view the patients that we return back
                                    //On the Home Page and Alerts Tab the AccessLevel is evaluated and the person can
                                    //only view specific settings for the patient
                                    foreach (DataRow dr in sortedTable.Rows)
                                    {
                                        PriorityItem priorityItem = new PriorityItem();
                                        priorityItem.Patient.AssociatedPerson.Id = Utility.GetSafeInt(dr["PatientID"]);
                                        priorityItem.Patient.AssociatedPerson.FirstName = Utility.GetSafeString(dr["FirstName"]);
                                        priorityItem.Patient.AssociatedPerson.LastName = Utility.GetSafeString(dr["LastName"]);
                                        priorityItem.Patient.AssociatedPerson.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                                        // Each count column becomes a flag that is true only when
                                        // the count is positive. A null count reads as 0 and gives
                                        // false.
                                        priorityItem.HasLowHoursOfUsageNotifications = Utility.GetSafeInt(dr["LowHoursOfUsage"]) > 0;
                                        priorityItem.HasNotEnoughDaysOfUsageNotifications = Utility.GetSafeInt(dr["NotEnoughDaysOfUsage"]) > 0;
                                        priorityItem.HasAHINotifications = Utility.GetSafeInt(dr["AHI"]) > 0;
                                        priorityItem.HasChangeinAHINotifications = Utility.GetSafeInt(dr["AHITrend"]) > 0;
                                        priorityItem.HasCMSComplianceNotifications = Utility.GetSafeInt(dr["CMSComplianceAchievedNotification"]) > 0;
                                        priorityItem.HasLeakNotifications = Utility.GetSafeInt(dr["Leak"]) > 0;
                                        priorityItem.HasClearAirwayApneaIndexNotifications = Utility.GetSafeInt(dr["ClearAirwayApneaIndex"]) > 0;
                                        priorityItem.HasChangeinClearAirwayApneaIndexNotifications = Utility.GetSafeInt(dr["ClearAirwayApneaIndexTrend"]) > 0;
                                        priorityItem.HasPeriodicBreathingNotifications = Utility.GetSafeInt(dr["PeriodicBreathing"]) > 0;
                                        priorityItem.HasChangeinPeriodicBreathingNotifications = Utility.GetSafeInt(dr["PeriodicBreathingTrend"]) > 0;
                                        priorityItem.HasPatientTriggeredBreathNotifications = Utility.GetSafeInt(dr["PatientTriggeredBreathsThreshold"]) > 0;
                                        priorityItem.HasChangeinPatientTriggeredBreathNotifications = Utility.GetSafeInt(dr["PatientTriggeredBreathsTrend"]) > 0;
                                        priorityItem.HasRespiratoryRateNotifications = Utility.GetSafeInt(dr["RespiratoryRateThreshold"]) > 0;
                                        priorityItem.HasChangeinRespiratoryRateNotifications = Utility.GetSafeInt(dr["RespiratoryRateTrend"]) > 0;
                                        priorityItem.HasTidalVolumeNotifications = Utility.GetSafeInt(dr["TidalVolumeThreshold"]) > 0;
                                        priorityItem.HasChangeinTidalVolumeNotifications = Utility.GetSafeInt(dr["TidalVolumeTrend"]) > 0;
                                        priorityItem.HasMinuteVentilationNotifications = Utility.GetSafeInt(dr["MinuteVentilationThreshold"]) > 0;
                                        priorityItem.HasChangeinMinuteVentilationNotifications = Utility.GetSafeInt(dr["MinuteVentilationTrend"]) > 0;
                                        priorityItem.HasExcessivePressureNotifications = Utility.GetSafeInt(dr["ExcessivePressureThreshold"]) > 0;
                                        // The column name must match the procedure's output
                                        // exactly as it is spelled here.
                                        priorityItem.HasIssueDeviceNotifications = Utility.GetSafeInt(dr["IssueDeivce"]) > 0;
                                        priorityItem.HasOximetryDataAvailableNotifications = Utility.GetSafeInt(dr["OximetryDataAvailable"]) > 0;
                                        // CriticalDate is the creation date used for the sort, so
                                        // the list order and the displayed date agree.
                                        priorityItem.CriticalDate = Utility.GetSafeDateTime(dr["NotificationDateCreated"]);
                                        priorityItems.Add(priorityItem);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This exception is caught by the outer catch below and rethrown
                            // wrapped with the username.
                            throw new DataAccessException("Could not create priority items list");
                        }
                    }
                }
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not retrieve priority items for user " + username, e );
            }
            return priorityItems;
        }

        public void SetCMSAchievedNotificationRequiredFlag(int patientId)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdatePatientSummarizedData"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    // The flag is always set to true here. This method never clears it.
                    command.AddInParameter("@CMSComplianceAchieved", SqlDbType.Bit, true);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch ( System.Exception e )
            {
                throw new DataAccessException( "Could not set CMSAchievedNotificationRequired flag", e );
            }
        }
        #endregion Public Methods

        #endregion Methods
    }



}
