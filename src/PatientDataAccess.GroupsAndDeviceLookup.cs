/*
 * Adds patient group and device lookups to the SQL Server patient data access class, each built on
 * a named stored procedure through DBEncore. The four members are a paged search of a company's
 * patient groups, an update that sends a patient's group IDs as one table-valued parameter, a
 * lookup of patients by device serial number, and a helper that turns reader rows into
 * PatientUsage records. Reader columns go through the Utility.GetSafe* helpers. The group search
 * and the device lookup call DBEncore.Disconnect in finally, so the connection is released after
 * both success and failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer {
	public partial class PatientDataAccess : DALBase, IPatientDataAccess {

        public IList<PatientGroup> GetPatientGroupSearchResults(int companyID, string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount) {
            IList<PatientGroup> patientGroups = new List<PatientGroup>();
            // Starts at 0 and is overwritten from the @PageCount output parameter once the rows
            // have been read.
            pageCount = 0;

            try {

                using (var command = DBEncore.CreateCommand("GetPatientGroupSearchResults")) {

                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@FilterValue", SqlDbType.NVarChar, filterValue);
                    command.AddInParameter("@Page", SqlDbType.Int, page);
                    command.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    command.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    command.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);

                    // The size of 4 is the byte width of the SQL int output value.
                    command.AddOutParameter("@PageCount", SqlDbType.Int, 4);

                    using (var dr = DBEncore.GetDataReader(command)) {
                        while (dr.Read()) {
                            var patientGroup = new PatientGroup();
                            patientGroup.ID = Utility.GetSafeInt(dr["GroupID"]);
                            patientGroup.Name = Utility.GetSafeString(dr["GroupName"]);
                            patientGroups.Add(patientGroup);
                        }
                    }
                    // This runs after the reader's using block has closed the reader, because in
                    // ADO.NET output parameters are only filled in once the reader is closed.
                    pageCount = Utility.GetSafeInt(command.GetParameterValue("PageCount"));

                }

            }
            catch (System.Exception ex) {
                // Any failure, including one part way through reading rows, reaches the caller as
                // a DataAccessException with the original as its inner exception.
                throw new DataAccessException("Could not retrieve Patient Group list", ex);
            }
            finally {
                DBEncore.Disconnect();
            }

            return patientGroups;

        }

        /// <summary>
        /// Returns true once the procedure runs without error; any failure throws instead, so
        /// callers never see false from this method.
        /// </summary>
        public bool UpdatePatientGroupAssignment(int companyID, int patientID, IList<System.Int32> patientGroupIDs) {

            bool isSuccess = false;
            try {
                // The ID list is turned into a DataTable so it can be sent in a single call as the
                // dbo.GenIDs table-valued parameter below.
                DataTable patientGroupIdTable = patientGroupIDs.GetTableFromIDS("udtGenIDs", "ID");
                using (var command = DBEncore.CreateCommand("dbo.AssignPatientToGroups")) {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@GenIDs", "dbo.GenIDs", patientGroupIdTable);
                    DBEncore.ExecuteNonQuery(command);
                    isSuccess = true;
                }
            }
            catch (System.Exception ex) {
                throw new DataAccessException(string.Format("Could not Assign PatientGroups to Patient : {0}", patientID), ex);
            }

            return isSuccess;

        }

        /// <summary>
        /// By Device Serial Number to get PatientID
        /// </summary>
        /// <param name="deviceSerialNumber"></param>
        /// <param name="userName"></param>
        /// <param name="patientInfo">The patients found for the device.</param>
        /// <returns>True if the patients could be retrieved</returns>
	    public bool GetPatientByDeviceSerialNumber(string deviceSerialNumber, string userName, out List<PatientInfo> patientInfo) {
            // Created before the try, so the caller always gets a list: it is empty when no device
            // matches, and it holds any rows read before a failure.
            patientInfo = new List<PatientInfo>();
            var result = true;

		    try {
		        using (var command = DBEncore.CreateCommand("GetPatientByDeviceSerialNumber")) {

		            command.AddInParameter("@DeviceSerialNumber", SqlDbType.NVarChar, deviceSerialNumber);
		            command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
		            using (var dr = DBEncore.GetDataReader(command)) {
		                while (dr.Read()) {
		                    var newPatientInfo = new PatientInfo();
		                    newPatientInfo.PatientID = Utility.GetSafeInt(dr["PatientID"]);
		                    newPatientInfo.PatientGuid = Utility.GetSafeGuid(dr["PatientGuid"]);
		                    newPatientInfo.FirstName = Utility.GetSafeString(dr["firstName"]);
		                    newPatientInfo.LastName = Utility.GetSafeString(dr["LastName"]);
		                    newPatientInfo.PatientUUID = Utility.GetSafeString(dr["PatientUUID"]);
		                    newPatientInfo.IsActive = Utility.GetSafeBoolean(dr["isActive"]);
		                    patientInfo.Add(newPatientInfo);
		                }
		            }
		        }
            }
			catch (System.Exception ex) {
			    // Errors are logged rather than thrown, so callers must check the return value to
			    // tell a failed lookup from an empty one.
			    result = false;
				Log.LogError("Error in Retrieving Patients for Device Serial Number : " + deviceSerialNumber, ex, GetType());
			}
		    finally {
		        DBEncore.Disconnect();
		    }



		    return result;
		}

	    /// <summary>
		/// Populate the list of patients from the CPAP device reassignment process
		/// </summary>
		/// <param name="dr">The reader to list of patients.</param>
		/// <param name="patientUsageList"> </param>
		protected void PopulatePatientListForReassign(IDataReader dr, IList<PatientUsage> patientUsageList) {
			// If either the reader or the list is null, nothing is read and nothing is added.
			if (dr != null && patientUsageList != null) {
				while (dr.Read()) {
					// The cast to DateTime? turns a DBNull SetupDate into null rather than
					// throwing; PatientUUID is stored as FacilityPatientID.
					var patientUsage = new PatientUsage {
					    FirstName = Utility.GetSafeString(dr["FirstName"]),
					    LastName = Utility.GetSafeString(dr["LastName"]),
					    MiddleName = Utility.GetSafeString(dr["MiddleName"]),
					    PatientID = Utility.GetSafeInt(dr["PatientID"]),
					    FacilityPatientID = Utility.GetSafeString(dr["PatientUUID"]),
					    DeviceMode = Utility.GetSafeString(dr["UnitModeDescription"]),
					    SetupDate = dr["SetupDate"] as DateTime?,
					    MinPressure = Utility.GetSafeSingle(dr["PressureMin"]),
					    MaxPressure = Utility.GetSafeSingle(dr["PressureMax"]),
						Mask = Utility.GetSafeString(dr["Mask"])
					};
				    patientUsageList.Add(patientUsage);
				}
			}
		}
	}

}
