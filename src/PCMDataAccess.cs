using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Encore.DAL.Interface;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DataContainers.People;
using Encore.DI;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The class is built only through the DI container, never by a direct new, so the
    /// unused-internal-class warning is suppressed.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class PCMDataAccess : DALBase, IPCMDataAccess
    {
        /// <summary>
        /// Constructor
        ///</summary>
        public PCMDataAccess()
        {
            // Dependencies are fetched here rather than injected, so every instance needs the DI
            // context to have "AppConfigDataAccess" and "OfficeDataAccess" registered before
            // construction.
            this.EventPublisher = new FrameworkEventPublisher();
            this.AppConfigDataAccess = (IAppConfigDataAccess)DIContext.GetObject("AppConfigDataAccess");
            this.OfficeDataAccess = (IOfficeDataAccess)DIContext.GetObject("OfficeDataAccess");
        }

        /// <summary>
        /// Handles adding the opt in logo to the database
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="pcmLogo"></param>
        public void UpdateCompanyPCMLogo(int companyID, byte[] pcmLogo)
        {
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("UpdateCompanyPCMLogo"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@CompanyPCMLogo", SqlDbType.Image, pcmLogo);
                    this.DBEncore.ExecuteNonQuery(command);
                }
                // The event is published only after the write has succeeded. A failed lookup or
                // publish still surfaces as a DataAccessException even though the logo is already
                // stored.
                PublishCompanyHomeCareProviderInfoChanged(companyID);
            }
            catch (System.Exception sqlEx)
            {
                // Every failure, including one from publishing, is wrapped with the company id so
                // callers catch a single exception type.
                throw new DataAccessException("Could not update PCM info for company " + companyID, sqlEx);
            }
        }

        /// <summary>
        /// Gets the opt in logo from the database
        /// </summary>
        /// <param name="companyID"></param>
        public object GetCompanyPCMLogo(int companyID)
        {
            object o = null;
            try
            {
                // Execute the stored procedure
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetCompanyPCMLogo"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // ExecuteScalar yields the first column of the first row, so the caller gets
                    // null when no row matches and the raw stored value otherwise. Casting it to
                    // bytes is left to the caller.
                    o = DBEncore.ExecuteScalar(command);
                }
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not get PCM company logo", sqlEx);
            }
            return o;
        }

        /// <summary>
        /// Handles Removing the company OptIn logo
        /// </summary>
        /// <param name="companyID"></param>
        public void RemoveCompanyPCMLogo(int companyID)
        {
            try
            {
                // Execute the stored procedure
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("RemoveCompanyPCMLogo"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    this.DBEncore.ExecuteNonQuery(command);
                }
                // Removal announces the same change event as an update, so subscribers treat a
                // cleared logo as changed provider info.
                PublishCompanyHomeCareProviderInfoChanged(companyID);
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not remove PCM logo for company " + companyID, sqlEx);
            }
        }

        /// <summary>
        /// Handles adding the opt in logo to the database
        /// </summary>
        /// <param name="officeID"></param>
        /// <param name="pcmLogo"></param>
        public void SetOfficePCMLogo(int officeID, byte[] pcmLogo)
        {
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("SetOfficePCMLogo"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@OfficeID", SqlDbType.Int, officeID);
                    command.AddInParameter("@PCMLogo", SqlDbType.Image, pcmLogo);
                    this.DBEncore.ExecuteNonQuery(command);
                }
                // The office event needs both the company and office guids, so this triggers three
                // extra lookups after the write.
                PublishOfficeHomeCareProviderInfoChanged(officeID);
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not set PCM logo for office " + officeID, sqlEx);
            }
        }

        /// <summary>
        /// Gets the opt in logo from the database
        /// </summary>
        /// <param name="officeID"></param>
        public object GetOfficePCMLogo(int officeID)
        {
            object o = null;

            try
            {
                // Execute the stored procedure
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetOfficePCMLogo"))
                {
                    command.AddInParameter("@OfficeID", SqlDbType.Int, officeID);
                    o = this.DBEncore.ExecuteScalar(command);
                }
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not get office PCM logo", sqlEx);
            }
            return o;
        }

        /// <summary>
        /// Handles Removing the office OptIn logo
        /// </summary>
        /// <param name="officeID"></param>
        public void RemoveOfficePCMLogo(int officeID)
        {
            try
            {
                // Execute the stored procedure
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("RemoveOfficePCMLogo"))
                {
                    command.AddInParameter("@OfficeID", SqlDbType.Int, officeID);
                    DBEncore.ExecuteNonQuery(command);
                }
                PublishOfficeHomeCareProviderInfoChanged(officeID);
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not remove PCM logo for office " + officeID, sqlEx);
            }
        }

        /// <summary>
        /// Publishes an event signifying a change to a company's home care provider info has occured
        /// </summary>
        /// <param name="companyId">The company id</param>
        private void PublishCompanyHomeCareProviderInfoChanged(int companyId)
        {
            // The event carries the guid instead of the numeric id, so the id is translated first.
            // A failure here propagates to the calling method's catch.
            Guid companyGuid = this.AppConfigDataAccess.GetCompanyGuidById(companyId);
            EventPublisher.Publish(new CompanyHomeCareProviderInfoChangedEvent(companyGuid));
        }

        /// <summary>
        /// Publishes an event signifying a change to an office's home care provider info has occured
        /// </summary>
        /// <param name="officeId">The office id</param>
        private void PublishOfficeHomeCareProviderInfoChanged(int officeId)
        {
            // The owning company is resolved from the office id first, then mapped to its guid.
            // The order matters because the company guid lookup needs an id.
            Guid companyGuid = AppConfigDataAccess.GetCompanyGuidById(OfficeDataAccess.GetCompanyIdByOfficeId(officeId));
            Guid officeGuid = OfficeDataAccess.GetOfficeGuidById(officeId);
            // Subscribers receive both guids so they can scope the change to one office within its
            // company.
            EventPublisher.Publish(new OfficeHomeCareProviderInfoChangedEvent(companyGuid, officeGuid));
        }

        #region Properties

        /// <summary>
        /// Event Publisher
        /// </summary>
        private IEventPublisher EventPublisher { get; set; }

        /// <summary>
        /// AppConfig Data Access
        /// </summary>
        private IAppConfigDataAccess AppConfigDataAccess { get; set; }

        /// <summary>
        /// Office Data Access
        /// </summary>
        private IOfficeDataAccess OfficeDataAccess { get; set; }

        #endregion
    }
}
