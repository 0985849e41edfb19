/*
 * Reads and updates MyDay item lists by calling SQL Server stored procedures and turning their
 * result rows into MyDay data containers. Each read method picks the cache connection or the main
 * connection from GoToCache, adds its parameters, loads a DataTable and maps each row into an
 * object. The two write methods always run on DBEncore and then stamp LastMyDayAction with the
 * current UTC time. Lists of MyDayNavItemType go to the database as a table-valued parameter built
 * by GetTypesDataTable, which splits each nav type into a (category, subtype) pair through
 * MapFromMyDayNavItemType; MapToMyDayNavItemType turns returned pairs back into nav types. Any
 * exception raised inside the try blocks is rethrown as a DataAccessException that names the
 * failing call and keeps the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
    using Exception = System.Exception;

    /// <summary>
    /// Contains all methods needed to implement MyDay PlugIn
    /// </summary>
    public class MyDayDataAccess : DALBase, IMyDayDataAccess
    {
        /// <summary>
        /// Constructor for MyDayDataAccess.
        /// </summary>
        public MyDayDataAccess()
            : base()
        {
        }

        /// <summary>
        /// Fills UnreadCount on the caller's navigation items from the per-type counts returned by
        /// GetPatientAndCompanyItemsCount. It creates no items and removes none, so an item the
        /// procedure returns no row for keeps whatever count it already had. navData is passed by
        /// ref, but only the items it holds are changed; the list reference itself is never
        /// replaced.
        /// </summary>
        public void GetItemCounts(PatientSearchType searchType, string userName, ref IList<MyDayNavDataItem> navData, Status status)
        {
            try
            {
                ISqlDbConnection dbConnection;

                // Reads go to DBCache when GoToCache is set and to DBEncore otherwise; every read
                // method in this class repeats the same choice.
                if (GoToCache)
                {
                    dbConnection = DBCache;
                }
                else
                {
                    dbConnection = DBEncore;
                }

                using (ISqlCommandWrapper cmd = dbConnection.CreateCommand("GetPatientAndCompanyItemsCount"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    // The search type is sent as the enum member's name, not its number, so
                    // renaming a PatientSearchType member changes the value the procedure
                    // receives.
                    cmd.AddInParameter("@SearchType", SqlDbType.NVarChar, searchType.ToString());

                    // The whole result set is loaded before any mapping happens; an empty result
                    // leaves every nav item untouched.
                    using (DataTable dt = dbConnection.GetDataTable(cmd))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Each row carries a category in Type and a category-specific subtype
                            // in SubType; the integer is cast straight to the enum with no range
                            // check.
                            MyDayNavItemCategory itemCategory = (MyDayNavItemCategory)Utility.GetSafeInt(dr["Type"]);
                            int itemCategoryType = Utility.GetSafeInt(dr["SubType"]);

                            // Example: Type = RemindPatients gives Reminders whatever SubType
                            // holds, while a pair with an unhandled category or subtype gives
                            // None.
                            MyDayNavItemType itemType = MapToMyDayNavItemType(itemCategory, itemCategoryType);
                                                        
                            // Matching is by string: the nav item's Value must equal the enum
                            // member name, such as "CPAPHourlyKeep". SingleOrDefault throws when
                            // two items share that Value, and the exception is wrapped below.
                            MyDayNavDataItem item = navData.SingleOrDefault(navItem => navItem.Value == itemType.ToString());

                            // Rows for types the caller did not list are skipped rather than
                            // added. If several rows map to the same nav type, each overwrites the
                            // last, so the final row's count wins.
                            if (item != null)
                            {
                                item.UnreadCount = Utility.GetSafeInt(dr["ItemCount"]);
                            }                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception travels as the inner exception, so the database error is
                // still reachable by callers.
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in GetItemCounts", ex);
            }
        }

        /// <summary>
        /// Returns one page of patients for the MyDay list, filtered by the requested nav types,
        /// search type, user and status, and reports the total number of matching records across
        /// all pages through recordCount. The sort column and direction are passed through as text,
        /// and page and pageSize go to the procedure as given.
        /// </summary>
        public IList<MyDayPatientInfo> GetPatientList(IList<MyDayNavItemType> itemTypes, PatientSearchType st, string userName, Status status, int page, 
            int pageSize, string orderBy, string sortOrder, out int recordCount)
        {
            // The out parameter must be assigned before any path can leave; zero is also the
            // initial value handed to the output parameter below.
            recordCount = 0;
            // The list is created before the try, so an empty result returns an empty list rather
            // than null.
            IList<MyDayPatientInfo> patients = new List<MyDayPatientInfo>();

            try
            {
                ISqlDbConnection dbConnection;

                if (GoToCache)
                {
                    dbConnection = DBCache;
                }
                else
                {
                    dbConnection = DBEncore;
                }

                using (ISqlCommandWrapper cmd = dbConnection.CreateCommand("GetPatientsForMyDay"))
                {
                    // Builds the (TypeID, SubTypeID) rows for the table-valued parameter; an empty
                    // itemTypes list sends an empty table.
                    DataTable typesDataTable = GetTypesDataTable(itemTypes);

                    // The type name must match the user-defined table type in the database, and
                    // the columns built by GetTypesDataTable must match that type.
                    cmd.AddInParameter("@TypeAndSubType", "dbo.udtTypeAndSubtype", typesDataTable);
                    cmd.AddInParameter("@SearchType", SqlDbType.NVarChar, st.ToString());
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    // Status, like the search type, is sent by its enum member name.
                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, status.ToString());
                    cmd.AddInParameter("@Page", SqlDbType.Int, page);
                    cmd.AddInParameter("@ResultsPerPage", SqlDbType.Int, pageSize);
                    cmd.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    cmd.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);

                    // Registers the output parameter that the procedure fills with the total row
                    // count across all pages, not just this page.
                    cmd.AddOutParameter("@TotalNumberOfRecords", SqlDbType.Int, recordCount);

                    using (DataTable dt = dbConnection.GetDataTable(cmd))
                    {

                        foreach (DataRow dr in dt.Rows)
                        {
                            MyDayPatientInfo item = new MyDayPatientInfo();

                            item.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                            item.FirstName = Utility.GetSafeString(dr["FirstName"]);
                            item.LastName = Utility.GetSafeString(dr["LastName"]);
                            item.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                            item.PatientUUID = Utility.GetSafeString(dr["PatientUUID"]);
                            item.HomePhone = Utility.GetSafeString(dr["HomePhone"]);
                            item.PatientGuid = Utility.GetSafeGuid(dr["PatientGuid"]);
                            item.SetupDate = Utility.GetSafeDateTime(dr["SetUpDate"]);
                            // TypeID is the category of the item pending for the patient; only
                            // categories other than Other carry a SubTypeID that is mapped.
                            item.AvailableItemsCategory = (MyDayNavItemCategory)Utility.GetSafeInt(dr["TypeID"]);
                            // For Other, SubTypeID is not read at all and AvailableItems keeps the
                            // value the new object gave it.
                            if (item.AvailableItemsCategory != MyDayNavItemCategory.Other)
                            {
                                int subType = Utility.GetSafeInt(dr["SubTypeID"]);
                                // Example: TypeID = RemindPatients with any SubTypeID maps to
                                // Reminders; Informational with the CPAPRiskLevelKeep subtype maps
                                // to CPAPHourlyRiskLevel.
                                item.AvailableItems = MapToMyDayNavItemType(item.AvailableItemsCategory, subType);
                            }
                            
                            item.HasPhoto = Utility.GetSafeBoolean(dr["HasPhoto"]);

                            patients.Add(item);
                            
                        }

                        // The output value is read only after the rows have been loaded, and the
                        // name is given without the @ prefix used when the parameter was added.
                        recordCount = Utility.GetSafeInt(cmd.GetParameterValue("TotalNumberOfRecords"));
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names the stored procedure rather than this method.
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in GetPatientsForMyDay", ex);
            }

            return patients;
        }

        /// <summary>
        /// Returns one page of company notifications for MyDay, filtered like GetPatientList and
        /// also by a culture LCID, and sets recordCount to the procedure's total across all pages.
        /// </summary>
        public IList<MyDayCompanyItem> GetCompanyItems(IList<MyDayNavItemType> itemTypes, PatientSearchType st, string userName, Status status, 
            int cultureLCID, int page, int pageSize, string orderBy, string sortOrder, out int recordCount)
        {
            recordCount = 0;
            IList<MyDayCompanyItem> companyItems = new List<MyDayCompanyItem>();

            try
            {
                ISqlDbConnection dbConnection;

                if (GoToCache)
                {
                    dbConnection = DBCache;
                }
                else
                {
                    dbConnection = DBEncore;
                }

                using (ISqlCommandWrapper cmd = dbConnection.CreateCommand("GetCompanyNotificationsForMyDay"))
                {
                    DataTable typesDataTable = GetTypesDataTable(itemTypes);

                    cmd.AddInParameter("@TypeAndSubType", "dbo.udtTypeAndSubtype", typesDataTable);
                    cmd.AddInParameter("@SearchType", SqlDbType.NVarChar, st.ToString());
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, status.ToString());
                    // The culture is passed as an integer LCID, for example 1033 for English
                    // (United States).
                    cmd.AddInParameter("@Culture", SqlDbType.Int, cultureLCID);
                    cmd.AddInParameter("@Page", SqlDbType.Int, page);
                    cmd.AddInParameter("@ResultsPerPage", SqlDbType.Int, pageSize);
                    cmd.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    cmd.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);

                    // Same output parameter as in GetPatientList, read back after the rows are
                    // loaded.
                    cmd.AddOutParameter("@TotalNumberOfRecords", SqlDbType.Int, recordCount);
                    

                    using (DataTable dt = dbConnection.GetDataTable(cmd))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {                       
                            MyDayCompanyItem item = new MyDayCompanyItem();

                            item.ID = Utility.GetSafeInt(dr["NotificationID"]);
                            // Every company row is treated as Informational, so NotificationTypeID
                            // is read as a NotificationType; a subtype with no case in
                            // MapToMyDayNavItemType gives None.
                            item.NavType = MapToMyDayNavItemType(MyDayNavItemCategory.Informational, Utility.GetSafeInt(dr["NotificationTypeID"]));
                            item.Date = Utility.GetSafeDateTime(dr["NotificationsDateCreated"]);
                            item.Text = Utility.GetSafeString(dr["NotificationText"]);
                            item.Acknowledged = Utility.GetSafeBoolean(dr["NotificationsAcknowledged"]);
                            item.Deleted = Utility.GetSafeBoolean(dr["NotificationsDeleted"]);

                            companyItems.Add(item);
                        }

                        recordCount = Utility.GetSafeInt(cmd.GetParameterValue("TotalNumberOfRecords"));                        
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in GetCompanyNotificationsForMyDay", ex);
            }

            return companyItems;
        }

        /// <summary>
        /// Returns, for one patient, a total count and an unread count per nav type, limited to the
        /// requested types and status. Each returned row is mapped back from its TypeID/SubTypeID
        /// pair to a nav type.
        /// </summary>
        public IList<MyDayItemDetailCount> GetDetailTotals(IList<MyDayNavItemType> itemTypes, Status status, string userName, int patientID)
        {
            IList<MyDayItemDetailCount> countDetails = new List<MyDayItemDetailCount>();

            ISqlDbConnection dbConnection;

            if (GoToCache)
            {
                dbConnection = DBCache;
            }
            else
            {
                dbConnection = DBEncore;
            }

            try
            {
                using (ISqlCommandWrapper cmd = dbConnection.CreateCommand("GetPatientItemDetailCount"))
                {
                    // Reminder variants sent here all collapse to the single (RemindPatients, 0)
                    // pair, so they cannot be counted separately.
                    DataTable typesDataTable = GetTypesDataTable(itemTypes);

                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, status.ToString());
                    cmd.AddInParameter("@TypeAndSubType", "dbo.udtTypeAndSubtype", typesDataTable);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (DataTable dt = dbConnection.GetDataTable(cmd))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            MyDayItemDetailCount item = new MyDayItemDetailCount();

                            // TypeID is cast to the category and SubTypeID kept as an integer, the
                            // same pair layout as the table-valued parameter sent in.
                            MyDayNavItemCategory category = (MyDayNavItemCategory)Utility.GetSafeInt(dr["TypeID"]);
                            int itemType = Utility.GetSafeInt(dr["SubTypeID"]);

                            // Because the reverse mapping collapses reminders, a RemindPatients
                            // row comes back as Reminders even if RemindersOverdue was requested.
                            item.NavType = MapToMyDayNavItemType(category, itemType);
                            item.TotalCount = Utility.GetSafeInt(dr["TotalCount"]);
                            item.UnreadCount = Utility.GetSafeInt(dr["UnreadCount"]);

                            countDetails.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in GetPatientItemDetailCount", ex);
            }

            return countDetails;
        }

        /// <summary>
        /// Loads the reminders of one patient in the given status from GetReminderDetailsForMyDay
        /// and copies each row, column by column, into a Reminder.
        /// </summary>
        public IList<Reminder> GetRemindersDetail(Status status, string userName, int patientID)
        {
            IList<Reminder> reminders = new List<Reminder>();

            ISqlDbConnection dbConnection;

            if (GoToCache)
            {
                dbConnection = DBCache;
            }
            else
            {
                dbConnection = DBEncore;
            }

            try
            {
                using (ISqlCommandWrapper cmd = dbConnection.CreateCommand("GetReminderDetailsForMyDay"))
                {
                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, status.ToString());
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (DataTable dt = dbConnection.GetDataTable(cmd))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            Reminder item = new Reminder();

                            item.ReminderId = Utility.GetSafeInt(dr["ReminderID"]);
                            item.ReminderGUID = Utility.GetSafeGuid(dr["ReminderGUID"]);
                            item.CreationDate = Utility.GetSafeDateTime(dr["ReminderCreationDate"]);
                            item.DueDate = Utility.GetSafeDateTime(dr["ReminderDueDate"]);
                            item.Completed = Utility.GetSafeBoolean(dr["ReminderCompleted"]);
                            item.ReminderText = Utility.GetSafeString(dr["ReminderText"]);
                            item.CompletedDate = Utility.GetSafeDateTime(dr["ReminderCompletedDate"]);
                            item.LastUpdateTime = Utility.GetSafeDateTime(dr["ReminderLastUpdateTime"]);
                            // The increment is read as a short and pairs with the duration type on
                            // the next line, which is cast from an integer without a range check.
                            item.Increment = Utility.GetSafeShort(dr["ReminderIncrement"]);
                            item.DurationType = (DurationTypes)Utility.GetSafeInt(dr["ReminderDuration"]);
                            item.Deleted = Utility.GetSafeBoolean(dr["ReminderDeleted"]);
                            item.CreatedById = Utility.GetSafeInt(dr["ReminderCreateById"]);

                            reminders.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in GetReminderDetailsForMyDay", ex);
            }

            return reminders;
        }

        /// <summary>
        /// Loads the notifications of one patient for a single nav type and status. The nav type is
        /// reduced to its notification subtype, which is the only filter besides status and
        /// patient.
        /// </summary>
        public IList<PatientNotification> GetNotificationsDetail(MyDayNavItemType navType, Status status, string userName, int patientID)
        {
            IList<PatientNotification> patientNotifications = new List<PatientNotification>();

            try
            {
                ISqlDbConnection dbConnection;

                if (GoToCache)
                {
                    dbConnection = DBCache;
                }
                else
                {
                    dbConnection = DBEncore;
                }

                using (ISqlCommandWrapper cmd = dbConnection.CreateCommand("GetNotificationDetailsForMyday"))
                {
                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, status.ToString());
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // The category from the reverse mapping is discarded; only the subtype goes to
                    // the procedure.
                    MyDayNavItemCategory type = 0;
                    int subType = 0;
                    // Example: CPAPHourlyRiskLevel yields (int)NotificationType.CPAPRiskLevelKeep,
                    // while any reminder nav type, Informational, or a nav type with no case
                    // yields 0.
                    MapFromMyDayNavItemType(navType, out type, out subType);
                    cmd.AddInParameter("@NotificationTypeID", SqlDbType.Int, subType);

                    using (DataTable dt = dbConnection.GetDataTable(cmd))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            PatientNotification item = new PatientNotification();

                            // The row's NotificationTypeID is cast straight to NotificationType,
                            // without passing through the nav-type mapping.
                            item.Type = (NotificationType)Utility.GetSafeInt(dr["NotificationTypeID"]);
                            item.Data = Utility.GetSafeString(dr["NotificationText"]);
                            item.ID = Utility.GetSafeInt(dr["NotificationID"]);
                            item.DateCreated = Utility.GetSafeDateTime(dr["NotificationsDateCreated"]);
                            // This writes through Patient and AssociatedPerson, so both must
                            // already exist on a new PatientNotification; otherwise the row throws
                            // and the whole call fails with a DataAccessException.
                            item.Patient.AssociatedPerson.Id = Utility.GetSafeInt(dr["PatientID"]);
                            item.Deleted = Utility.GetSafeBoolean(dr["NotificationsDeleted"]);
                            item.Acknowledged = Utility.GetSafeBoolean(dr["NotificationsAcknowledged"]);
                            item.DateAcknowledged = Utility.GetSafeDateTime(dr["NotificationsAcknowledgementDate"]);

                            patientNotifications.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in GetNotificationDetailsForMyday", ex);
            }

            return patientNotifications;
        }

        /// <summary>
        /// Runs UpdateMyDayItemsByPatientID for one patient and company over the given item types
        /// and status, then records when the last MyDay action happened.
        /// </summary>
        public void AcknowledgeByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyID, int patientID)
        {
            try
            {
                // Writes always go to DBEncore, never to the cache connection, whatever GoToCache
                // says.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateMyDayItemsByPatientID"))
                {
                    // Limits the update to the listed types; the reminder variants all become the
                    // one (RemindPatients, 0) pair.
                    DataTable typesDataTable = GetTypesDataTable(itemTypes);

                    cmd.AddInParameter("@TypeAndSubType", "dbo.udtTypeAndSubtype", typesDataTable);
                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, status.ToString());
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    DBEncore.ExecuteNonQuery(cmd);
                }
                
                // LastMyDayAction is stamped in UTC only after ExecuteNonQuery has returned
                // without throwing; a failed update leaves the previous stamp in place.
                this.LastMyDayAction = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in UpdateMyDayItemsByPatientID", ex);
            }
        }

        /// <summary>
        /// Runs DeleteMyDayItemsByPatientID for one patient and company over the given item types
        /// and status, on DBEncore as for acknowledgement.
        /// </summary>
        public void DeleteByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyID, int patientID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteMyDayItemsByPatientID"))
                {
                    // Same table as for acknowledgement; an empty list sends an empty table, and
                    // what that selects is left to the procedure.
                    DataTable typesDataTable = GetTypesDataTable(itemTypes);

                    cmd.AddInParameter("@TypeAndSubType", "dbo.udtTypeAndSubtype", typesDataTable);
                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, status.ToString());
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    DBEncore.ExecuteNonQuery(cmd);
                    // Stamped inside the using block here, but likewise only once the procedure
                    // has run without error.
                    this.LastMyDayAction = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                throw new Encore.Exception.DataAccessException("MyDayDataAccess: Error in DeleteMyDayItemsByPatientID", ex);
            }
        }

        /// <summary>
        /// Builds the rows for the dbo.udtTypeAndSubtype table-valued parameter, one (TypeID,
        /// SubTypeID) row per nav type in list order. Repeated nav types, and different nav types
        /// that map to the same pair such as the reminder variants, give duplicate rows; a nav type
        /// with no mapping gives a (0, 0) row. The table is returned undisposed because the command
        /// still uses it, and the CA2000 suppression applies to that.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable GetTypesDataTable(IList<MyDayNavItemType> itemTypes)
        {
            DataTable typesDataTable = new DataTable("udtTypeAndSubtype");
            // Columns are added TypeID first and SubTypeID second; a table-valued parameter binds
            // DataTable columns by position, so this order must match the database type.
            DataColumn typeColumn = new DataColumn("TypeID", typeof(int));
            DataColumn subTypeColumn = new DataColumn("SubTypeID", typeof(int));
            typesDataTable.Columns.Add(typeColumn);
            typesDataTable.Columns.Add(subTypeColumn);

            // A null itemTypes list throws here, and each caller rethrows that as a
            // DataAccessException.
            foreach (MyDayNavItemType navItemType in itemTypes)
            {
                MyDayNavItemCategory category = 0;
                int type = 0;

                MapFromMyDayNavItemType(navItemType, out category, out type);

                DataRow newRow = typesDataTable.NewRow();
                // The category enum is stored in the int column. Example: ChangeMode becomes
                // (Informational, (int)NotificationType.ChangeMode).
                newRow["TypeID"] = category;
                newRow["SubTypeID"] = type;

                typesDataTable.Rows.Add(newRow);
            }

            return typesDataTable;
        }

        /// <summary>
        /// Turns a database (category, subtype) pair into a nav type. Only two categories are
        /// handled: Informational looks the subtype up as a NotificationType, and RemindPatients
        /// ignores the subtype and gives Reminders. Any other category, and any Informational
        /// subtype without a case, leaves None.
        /// </summary>
        private MyDayNavItemType MapToMyDayNavItemType(MyDayNavItemCategory category, int type)
        {
            // None is the result for any pair not matched below.
            MyDayNavItemType itemType = MyDayNavItemType.None;

            switch (category)
            {
                case MyDayNavItemCategory.Informational:
                    // The subtype is cast without a range check; an integer that is not a named
                    // NotificationType falls through the switch.
                    NotificationType notificationType = (NotificationType)type;
                    switch (notificationType)
                    {
                        case NotificationType.CPAPHourlyKeep:
                            itemType = MyDayNavItemType.CPAPHourlyKeep;
                            break;
                        // Names differ across the two enums here: CPAPRiskLevelKeep maps to
                        // CPAPHourlyRiskLevel, and MapFromMyDayNavItemType maps it back, so both
                        // switches must change together.
                        case NotificationType.CPAPRiskLevelKeep:
                            itemType = MyDayNavItemType.CPAPHourlyRiskLevel;
                            break;
                        case NotificationType.ContactPatientReminder:
                            itemType = MyDayNavItemType.ContactPatientReminder;
                            break;
                        case NotificationType.ResyncRequest:
                            itemType = MyDayNavItemType.ResyncRequest;
                            break;
                        case NotificationType.ChangeMode:
                            itemType = MyDayNavItemType.ChangeMode;
                            break;
                        case NotificationType.ChangeRampTime:
                            itemType = MyDayNavItemType.ChangeRampTime;
                            break;
                        case NotificationType.AvaliableUpgrade:
                            itemType = MyDayNavItemType.AvaliableUpgrade;
                            break;
                        case NotificationType.TherapyDailySummary:
                            itemType = MyDayNavItemType.TherapyDailySummary;
                            break;
                        case NotificationType.TherapyWeeklySummary:
                            itemType = MyDayNavItemType.TherapyWeeklySummary;
                            break;
                        case NotificationType.MonthlyCompliance:
                            itemType = MyDayNavItemType.MonthlyCompliance;
                            break;
                        case NotificationType.MonthlyUsage:
                            itemType = MyDayNavItemType.MonthlyUsage;
                            break;
                        case NotificationType.UnacceptableSetting:
                            itemType = MyDayNavItemType.UnacceptableSetting;
                            break;
                        // The ForCompliant notification types map to the nav types ending in
                        // Compliant.
                        case NotificationType.UnacceptableSettingForCompliant:
                            itemType = MyDayNavItemType.UnacceptableSettingCompliant;
                            break;
                        case NotificationType.DeviceUsage:
                            itemType = MyDayNavItemType.DeviceUsage;
                            break;
                        case NotificationType.DeviceUsageForCompliant:
                            itemType = MyDayNavItemType.DeviceUsageCompliant;
                            break;
                        case NotificationType.LackOfUse:
                            itemType = MyDayNavItemType.LackOfUse;
                            break;
                        case NotificationType.LackOfUseForCompliant:
                            itemType = MyDayNavItemType.LackOfUseCompliant;
                            break;
                        case NotificationType.ApneaAlert:
                            itemType = MyDayNavItemType.ApneaAlert;
                            break;
                        case NotificationType.EquipmentAlert:
                            itemType = MyDayNavItemType.EquipmentAlert;
                            break;
                        case NotificationType.FirstUse:
                            itemType = MyDayNavItemType.FirstUse;
                            break;
                        case NotificationType.PatientHistory:
                            itemType = MyDayNavItemType.PatientHistory;
                            break;
                        case NotificationType.PatientAlert:
                            itemType = MyDayNavItemType.PatientAlert;
                            break;
                        case NotificationType.ConfirmMobilePhoneNumber:
                            itemType = MyDayNavItemType.ConfirmMobilePhoneNumber;
                            break;
                        case NotificationType.ConfirmHomePhoneNumber:
                            itemType = MyDayNavItemType.ConfirmHomePhoneNumber;
                            break;
                        case NotificationType.ConfirmWorkPhoneNumber:
                            itemType = MyDayNavItemType.ConfirmWorkPhoneNumber;
                            break;
                        case NotificationType.ConfirmEmailAddress:
                            itemType = MyDayNavItemType.ConfirmEmailAddress;
                            break;
                        case NotificationType.RemindPatient:
                            itemType = MyDayNavItemType.RemindPatient;
                            break;
                        case NotificationType.NoMyDayAlert:
                            itemType = MyDayNavItemType.NoMyDayAlert;
                            break;
                        case NotificationType.NoCommunications:
                            itemType = MyDayNavItemType.NoCommunications;
                            break;
                        case NotificationType.CPAPAvailable:
                            itemType = MyDayNavItemType.CPAPAvailable;
                            break;
                        case NotificationType.ClinicalOverride:
                            itemType = MyDayNavItemType.ClinicalOverride;
                            break;
                        case NotificationType.PTChangePasswordRequest:
                            itemType = MyDayNavItemType.PTChangePasswordRequest;
                            break;
                        case NotificationType.PTQuestionnaireAlert:
                            itemType = MyDayNavItemType.PTQuestionnaireAlert;
                            break;
                        case NotificationType.PTMissingDataAlert:
                            itemType = MyDayNavItemType.PTMissingDataAlert;
                            break;
                        case NotificationType.PTMobilePhoneNotRegisteredAlert:
                            itemType = MyDayNavItemType.PTMobilePhoneNotRegisteredAlert;
                            break;
                        case NotificationType.PTMobilePhoneOnDNCAlert:
                            itemType = MyDayNavItemType.PTMobilePhoneOnDNCAlert;
                            break;
                        case NotificationType.PTNoValidEmailsLeftAlert:
                            itemType = MyDayNavItemType.PTNoValidEmailsLeftAlert;
                            break;
                        case NotificationType.PTNonResponsiveAlert:
                            itemType = MyDayNavItemType.PTNonResponsiveAlert;
                            break;
                        case NotificationType.PTDelinquentAlert:
                            itemType = MyDayNavItemType.PTDelinquentAlert;
                            break;
                        case NotificationType.PTScheduledCall:
                            itemType = MyDayNavItemType.PTScheduledCall;
                            break;
                        // PatientNotAlerted and its compliant variant map to the
                        // RedAlertNotResolved nav types.
                        case NotificationType.PatientNotAlerted:
                            itemType = MyDayNavItemType.RedAlertNotResolved;
                            break;
                        case NotificationType.PatientNotAlertedForCompliant:
                            itemType = MyDayNavItemType.RedAlertNotResolvedCompliant;
                            break;
                        }
                    break;
                case MyDayNavItemCategory.RemindPatients:
                    // All reminder rows share this one nav type; the Overdue, DueToday and
                    // Upcoming variants are never produced here.
                    itemType = MyDayNavItemType.Reminders;
                    break;
            }
            return itemType;
        }

        /// <summary>
        /// Splits a nav type into the category and subtype pair the database uses, the reverse of
        /// MapToMyDayNavItemType for notification types. A nav type without a case, such as None,
        /// gives category 0 and subtype 0.
        /// </summary>
        private void MapFromMyDayNavItemType(MyDayNavItemType navType, out MyDayNavItemCategory category, out int type)
        {
            // Out parameters are set first, so the unmatched path still returns (0, 0).
            category = 0;
            type = 0;

            switch (navType)
            {
                // ContactPatientReminder is an Informational notification, not part of the
                // RemindPatients category.
                case MyDayNavItemType.ContactPatientReminder:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ContactPatientReminder;
                    break;
                // Informational on its own means the category with subtype 0 rather than one
                // specific notification type.
                case MyDayNavItemType.Informational:
                    category = MyDayNavItemCategory.Informational;
                    type = 0;
                    break;
                // All four reminder nav types collapse to (RemindPatients, 0), so the database
                // cannot tell them apart, and mapping back always gives Reminders.
                case MyDayNavItemType.RemindersOverdue:
                case MyDayNavItemType.RemindersDueToday:
                case MyDayNavItemType.RemindersUpcoming:
                case MyDayNavItemType.Reminders:
                    category = MyDayNavItemCategory.RemindPatients;
                    type = 0;
                    break;
                case MyDayNavItemType.CPAPHourlyKeep:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.CPAPHourlyKeep;
                    break;
                // Example: CPAPHourlyRiskLevel sends (Informational, (int)CPAPRiskLevelKeep), and
                // MapToMyDayNavItemType turns that pair back into CPAPHourlyRiskLevel.
                case MyDayNavItemType.CPAPHourlyRiskLevel:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.CPAPRiskLevelKeep;
                    break;
                case MyDayNavItemType.ResyncRequest:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ResyncRequest;
                    break;
                case MyDayNavItemType.UnacceptableSetting:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.UnacceptableSetting;
                    break;
                case MyDayNavItemType.UnacceptableSettingCompliant:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.UnacceptableSettingForCompliant;
                    break;
                case MyDayNavItemType.CPAPAvailable:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.CPAPAvailable;
                    break;
                case MyDayNavItemType.RemindPatient:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.RemindPatient;
                    break;
                case MyDayNavItemType.ConfirmMobilePhoneNumber:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ConfirmMobilePhoneNumber;
                    break;
                case MyDayNavItemType.ConfirmHomePhoneNumber:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ConfirmHomePhoneNumber;
                    break;
                case MyDayNavItemType.ConfirmWorkPhoneNumber:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ConfirmWorkPhoneNumber;
                    break;
                case MyDayNavItemType.ConfirmEmailAddress:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ConfirmEmailAddress;
                    break;
                case MyDayNavItemType.NoMyDayAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.NoMyDayAlert;
                    break;
                case MyDayNavItemType.ChangeMode:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ChangeMode;
                    break;
                case MyDayNavItemType.ChangeRampTime:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ChangeRampTime;
                    break;
                case MyDayNavItemType.AvaliableUpgrade:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.AvaliableUpgrade;
                    break;
                case MyDayNavItemType.TherapyDailySummary:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.TherapyDailySummary;
                    break;
                case MyDayNavItemType.TherapyWeeklySummary:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.TherapyWeeklySummary;
                    break;
                case MyDayNavItemType.MonthlyCompliance:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.MonthlyCompliance;
                    break;
                case MyDayNavItemType.MonthlyUsage:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.MonthlyUsage;
                    break;
                case MyDayNavItemType.DeviceUsage:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.DeviceUsage;
                    break;
                case MyDayNavItemType.DeviceUsageCompliant:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.DeviceUsageForCompliant;
                    break;
                case MyDayNavItemType.LackOfUse:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.LackOfUse;
                    break;
                case MyDayNavItemType.LackOfUseCompliant:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.LackOfUseForCompliant;
                    break;
                case MyDayNavItemType.ApneaAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ApneaAlert;
                    break;
                case MyDayNavItemType.EquipmentAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.EquipmentAlert;
                    break;
                case MyDayNavItemType.FirstUse:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.FirstUse;
                    break;
                case MyDayNavItemType.PatientHistory:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PatientHistory;
                    break;
                case MyDayNavItemType.PatientAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PatientAlert;
                    break;
                case MyDayNavItemType.NoCommunications:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.NoCommunications;
                    break;
                case MyDayNavItemType.ClinicalOverride:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.ClinicalOverride;
                    break;
                case MyDayNavItemType.PTChangePasswordRequest:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTChangePasswordRequest;
                    break;
                case MyDayNavItemType.PTQuestionnaireAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTQuestionnaireAlert;
                    break;
                case MyDayNavItemType.PTMissingDataAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTMissingDataAlert;
                    break;
                case MyDayNavItemType.PTMobilePhoneNotRegisteredAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTMobilePhoneNotRegisteredAlert;
                    break;
                case MyDayNavItemType.PTMobilePhoneOnDNCAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTMobilePhoneOnDNCAlert;
                    break;
                case MyDayNavItemType.PTNoValidEmailsLeftAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTNoValidEmailsLeftAlert;
                    break;
                case MyDayNavItemType.PTNonResponsiveAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTNonResponsiveAlert;
                    break;
                case MyDayNavItemType.PTDelinquentAlert:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTDelinquentAlert;
                    break;
                case MyDayNavItemType.PTScheduledCall:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PTScheduledCall;
                    break;
                // Reverse of the RedAlertNotResolved mapping above; the two must agree for round
                // trips through the database.
                case MyDayNavItemType.RedAlertNotResolved:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PatientNotAlerted;
                    break;
                case MyDayNavItemType.RedAlertNotResolvedCompliant:
                    category = MyDayNavItemCategory.Informational;
                    type = (int)NotificationType.PatientNotAlertedForCompliant;
                    break;
            }
        }
    }
}
