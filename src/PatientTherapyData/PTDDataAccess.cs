/*
 * Reads and writes patient therapy device downloads and their waveform channels through stored
 * procedures run on DBEncore. A save first inserts an interaction row and takes its new ID. It
 * then stores each channel of the download as a compressed waveform row, clears the channel sets,
 * and stores the rest of the download as one compressed therapy blob under that interaction ID.
 * Loads reverse this: each row's CompressionTypeID picks the decompression, and SerializedType
 * decides whether the bytes become a PatientTherapyDeviceData or stay raw. Waveform reads send
 * session IDs as a table parameter and group the decoded channels by session; most reads log and
 * return false, while saves and GetInteractionById throw DataAccessException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Compression;
using Encore.DAL.Interface.PatientTherapyData;
using Encore.DAL.Publisher;
using Encore.DAL.Serialization;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Zentevik.Obtedex.TherapyDataContainers.Serialization;

namespace Encore.DAL.SQLServer.PatientTherapyData
{
	/// <summary>
	/// The class declares no fields, so all state lives in parameters and locals and every database
	/// call goes through DBEncore. Two methods can therefore run on separate instances without
	/// sharing anything held by this class.
	/// </summary>
	public class PTDDataAccess : DALBase, IPTDDataAccess
	{
		#region IPTDDataAccess Members

		/// <summary>
		/// Loads by specified identifier.
		/// </summary>
		/// <param name="interactionID">Interaction identifier.</param>
		/// <param name="ptddr">Output raw PTD .</param>
		/// <returns></returns>
		public bool LoadByInteractionID(int interactionID,
		                                out PatientTherapyDeviceDataRaw ptddr)
		{
		  // rc starts true and is cleared on an Unknown compression type or on any exception. In
		  // both cases the wrapper created below still reaches the caller through the out
		  // parameter, possibly only partly filled, so the return value must be checked first.
		  bool rc = true;
		  byte[] imTherapyData = null;

		  int version = 0;
		  StoredTherapyDataTypes storedType = 0;
		  TransportTypes transportType = TransportTypes.Unknown;

		  string unitSerial = string.Empty;
		  string unitModel = string.Empty;
		  string deviceFirmwareVersion = string.Empty;

			// The out parameter is assigned before the try, so a caller receives an object even
			// when the procedure or the decoding fails.
			ptddr = new PatientTherapyDeviceDataRaw();

			try
			{
				// GetPTDByInteractionID returns one download entirely through output parameters
				// rather than a result set. ExecuteNonQuery is therefore enough, and each value is
				// read back with GetParameterValue after the call.
				using (
				  ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPTDByInteractionID"))
				{
				  cmd.AddInParameter("@InteractionID",
				                     SqlDbType.Int,
				                     interactionID);
				  cmd.AddOutParameter("@CompanyID",
				                      SqlDbType.SmallInt);
				  cmd.AddOutParameter("@Version",
				                      SqlDbType.Int);
				  cmd.AddOutParameter("@SerializedType",
				                      SqlDbType.TinyInt);
				  cmd.AddOutParameter("@FSID",
				                      SqlDbType.UniqueIdentifier);
				  cmd.AddOutParameter("@TherapyData",
				                      SqlDbType.VarBinary);
				  cmd.AddOutParameter("@CompressionTypeID",
				                      SqlDbType.TinyInt);
				  cmd.AddOutParameter("@DownloadSourceID",
				                      SqlDbType.TinyInt);
					cmd.AddOutParameter("@UnitSerial",
					                    SqlDbType.NVarChar);
					cmd.AddOutParameter("@UnitModel",
					                    SqlDbType.NVarChar);
					cmd.AddOutParameter("@DeviceFirmwareVersion",
					                    SqlDbType.NVarChar);

					// All output parameters are filled only after this call returns, so none of
					// the reads below may move above it.
					DBEncore.ExecuteNonQuery(cmd);

					// The compression ID is read first because it gates the rest: when it is
					// Unknown, none of the other outputs are used and the method returns false.
					CompressionTypes ct = (CompressionTypes)cmd.GetParameterValue("@CompressionTypeID").GetSafeInt();

					if (ct != CompressionTypes.Unknown)
					{
						// The (byte[]) cast needs the output to hold a byte array. Any other
						// value, DBNull included, throws InvalidCastException, which the outer
						// catch logs before returning false.
						imTherapyData = Compression.Compression.Decompress((byte[])cmd.GetParameterValue("@TherapyData"), ct);
						version = cmd.GetParameterValue("@Version").GetSafeInt();
					  storedType = (StoredTherapyDataTypes)cmd.GetParameterValue(
					    "@SerializedType").GetSafeInt();
					  // DownloadSourceID is turned into a TransportTypes value by the same mapper
					  // every load path uses. IDs outside its mapped set become Unknown instead of
					  // failing.
					  transportType = MapDownloadSourceIDToTransportType(
					    cmd.GetParameterValue("@DownloadSourceID").GetSafeInt());
						unitSerial = cmd.GetParameterValue("@UnitSerial").GetSafeString();
						unitModel = cmd.GetParameterValue("@UnitModel").GetSafeString();
						deviceFirmwareVersion = cmd.GetParameterValue("@DeviceFirmwareVersion").GetSafeString();

					  // These two fields are set before the branch, so both the parsed form and
					  // the raw form carry them and a caller can tell from StoredTherapyDataType
					  // which form it received.
					  ptddr.StoredTherapyDataType = storedType;
					  ptddr.InteractionID = interactionID;

						// Only PatientTherapyDeviceDataBMV10 is deserialized here. Any other
						// stored type is handed back as decompressed bytes in RawTherapyData for
						// the caller to interpret.
						if (storedType == StoredTherapyDataTypes.PatientTherapyDeviceDataBMV10)
						{
						  PatientTherapyDeviceData data = null;
						  // The blob is wrapped with the version and type stored beside it, and
						  // the parsed container comes back through the ref parameter.
						  EncoreTypeSerializer.DeSerializePTD(
						    new ImEncoreVersioned
						    {
						      Version = version,
						      VersionedType = storedType,
						      SerializedData = imTherapyData
						    },
						    ref data);

						  // Download metadata comes from the interaction's own outputs and
						  // overwrites whatever the deserialized blob carried, so for these five
						  // fields the interaction row decides the value.
						  data.DownloadInteractionID = interactionID;
						  data.TransportSource = transportType;
						  data.SerialNumber = unitSerial;
						  data.ModelNumber = unitModel;
						  data.DeviceFirmwareVersion = deviceFirmwareVersion;

						  ptddr.PTD = data;
						}
						else
						{
						  // A raw download keeps the same metadata on the wrapper itself, because
						  // there is no parsed container to hold it.
						  ptddr.RawTherapyData = imTherapyData;
						  ptddr.TransportType = transportType;
						  ptddr.SerialNumber = unitSerial;
						  ptddr.ModelNumber = unitModel;
						  ptddr.DeviceFirmwareVersion = deviceFirmwareVersion;
						}
					}
					else
					{
					  // With an Unknown compression type the wrapper gets neither InteractionID
					  // nor data from this call.
					  rc = false;
					  Log.LogError("Invalid compression type",
					               MethodBase.GetCurrentMethod().DeclaringType);
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any failure, including SQL errors, decompression errors and bad casts, is logged
				// with the interaction ID and reported as false instead of being thrown.
				rc = false;
				Log.LogError("Unable to get patient's PTD by interaction id. The interaction ID is  :" +
				             interactionID, ex, MethodBase.GetCurrentMethod().DeclaringType);
			}

		  return rc;
		}

		/// <summary>
        /// Loads by specified identifier.
        /// </summary>
        /// <param name="patientID">Patient identifier.</param>
        /// <param name="ptddrs">Output raw PTD list.</param>
        /// <returns></returns>
        public bool LoadByPatientID(int patientID,
                                    out IList<PatientTherapyDeviceDataRaw>
                                      ptddrs)
        {
            bool rc = true;
            byte[] imTherapyData = null;
            int version = 0;
            StoredTherapyDataTypes storedType = 0;
            TransportTypes transportType = TransportTypes.Unknown;

            string unitSerial = string.Empty;
            string unitModel = string.Empty;
            string deviceFirmwareVersion = string.Empty;

            // The list is created before the query, so callers get an empty list rather than null
            // when the patient has no downloads or the query fails before the first row.
            ptddrs = new List<PatientTherapyDeviceDataRaw>();

            int interactionID = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(
                    "GetPTDByPatientID"))
                {
                    cmd.AddInParameter("@PatientID",
                                       SqlDbType.Int,
                                       patientID);

                    // Each row of GetPTDByPatientID is one download. It is decoded the same way
                    // LoadByInteractionID decodes its outputs, but the values come from reader
                    // columns instead of output parameters.
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            CompressionTypes ct =
                                (CompressionTypes)reader["CompressionTypeID"].
                                                    GetSafeInt();
                            // InteractionID is read before the compression check so it is current
                            // for this row, although only known-compression rows go on to use it.
                            interactionID = reader["InteractionID"].
                                            GetSafeInt();

                            // A row with Unknown compression is logged and left out, while later
                            // rows are still read. The method can therefore return false together
                            // with a partly filled list: three rows where the second is Unknown
                            // yield two entries and false.
                            if (ct != CompressionTypes.Unknown)
                            {
                                // Every per-row local declared before the loop is reassigned here
                                // for each known row, so no value from an earlier row leaks into
                                // the wrapper built below.
                                imTherapyData = Compression.Compression.
                                    Decompress((byte[])reader[
                                      "TherapyData"], ct);
                                version = reader[
                                  "Version"].
                                          GetSafeInt();

                                storedType =
                                    (StoredTherapyDataTypes)reader[
                                                              "SerializedType"].
                                                            GetSafeInt();
                                transportType =
                                    MapDownloadSourceIDToTransportType(
                                      reader["DownloadSourceID"].
                                              GetSafeInt());

                                unitSerial = reader[
                                  "UnitSerial"].
                                             GetSafeString();
                                unitModel = reader[
                                  "UnitModel"].
                                            GetSafeString();
                                deviceFirmwareVersion = reader[
                                  "DeviceFirmwareVersion"].
                                            GetSafeString();

                                // A fresh wrapper per row keeps the list entries independent;
                                // reusing one object would make every entry the same download.
                                PatientTherapyDeviceDataRaw ptddr =
                                    new PatientTherapyDeviceDataRaw();

                                ptddr.StoredTherapyDataType = storedType;
                                  ptddr.InteractionID = interactionID;

                                // As in LoadByInteractionID, only BMV10 rows are parsed, and the
                                // interaction columns overwrite the five metadata fields on the
                                // parsed container.
                                if (storedType == StoredTherapyDataTypes.
                                                  PatientTherapyDeviceDataBMV10
                                  )
                                {
                                    PatientTherapyDeviceData data = null;
                                    EncoreTypeSerializer.DeSerializePTD(
                                      new ImEncoreVersioned
                                      {
                                          Version = version,
                                          VersionedType = storedType,
                                          SerializedData = imTherapyData
                                      },
                                      ref data);

                                    data.DownloadInteractionID = interactionID;
                                    data.TransportSource = transportType;
                                    data.SerialNumber = unitSerial;
                                    data.ModelNumber = unitModel;
                                    data.DeviceFirmwareVersion = deviceFirmwareVersion;

                                    ptddr.PTD = data;
                                }
                                else
                                {
                                    ptddr.RawTherapyData = imTherapyData;
                                    ptddr.TransportType = transportType;
                                    ptddr.SerialNumber = unitSerial;
                                    ptddr.ModelNumber = unitModel;
                                    ptddr.DeviceFirmwareVersion = deviceFirmwareVersion;
                                }

                                // Rows are added in reader order, so the list follows whatever
                                // order GetPTDByPatientID returns.
                                ptddrs.Add(ptddr);
                            }
                            else
                            {
                                rc = false;
                                Log.LogError("Invalid compression type",
                                             MethodBase.GetCurrentMethod().
                                                 DeclaringType);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception partway through reading stops the loop but keeps the entries
                // already added to ptddrs, alongside a false result.
                rc = false;
                Log.LogError("Unable to get patient's PTD by patient id. The patient ID is  :" +
                             patientID, ex, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {
                // Disconnect runs in finally, after the using blocks have disposed the reader and
                // command, whether the loop ended normally or by exception.
                DBEncore.Disconnect();
            }
            return rc;
        }

        /// <summary>
        /// Loads by time span.
        /// </summary>
        /// <param name="patientID">Patient id.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        /// <param name="ptddrs">Output raw PTD list.</param>
        /// <returns></returns>
        public bool LoadByTimeSpan(int patientID,
                                   DateTime startDate,
                                   DateTime endDate,
                                   out IList<PatientTherapyDeviceDataRaw> ptddrs)
        {
            // This overload runs the same query as the five-argument version and discards the
            // per-download date ranges.
            IList<DownloadDateRange> dateRangeIgnore;
            return LoadByTimeSpan(patientID, startDate, endDate, out ptddrs, out dateRangeIgnore);
        }

        /// <summary>
        /// Returns one raw entry and one DownloadDateRange for each readable download in the
        /// window. Both carry the same InteractionID, so callers can pair them by that ID.
        /// </summary>
        public bool LoadByTimeSpan(int patientID,
                                   DateTime startDate,
                                   DateTime endDate,
                                   out IList<PatientTherapyDeviceDataRaw> ptddrs, out IList<DownloadDateRange> downloadDateRanges)
        {
			bool rc = true;
			byte[] imTherapyData = null;
			int version = 0;
			StoredTherapyDataTypes storedType = 0;
			TransportTypes transportType = TransportTypes.Unknown;

			string unitSerial = string.Empty;
			string unitModel = string.Empty;
			string deviceFirmwareVersion = string.Empty;

			ptddrs = new List<PatientTherapyDeviceDataRaw>();

			int interactionID = 0;
			bool isSuspect = false;
			// The range list is created up front like ptddrs, so both out values are non-null even
			// when the query fails at once.
			downloadDateRanges = new List<DownloadDateRange>();

			try
			{
				using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPTDByTimeSpan"))
				{
					cmd.AddInParameter("@PatientID",
					                   SqlDbType.Int,
					                   patientID);

					// Both bounds are sent as SqlDbType.Date, a date-only SQL type, so the window
					// is expressed in whole days. How inclusive the bounds are is decided by
					// GetPTDByTimeSpan.
					cmd.AddInParameter("@StartTime",
					                   SqlDbType.Date,
					                   startDate);

					cmd.AddInParameter("@EndTime",
					                   SqlDbType.Date,
					                   endDate);


					using (IDataReader reader = DBEncore.GetDataReader(cmd))
					{
						while (reader.Read())
						{
							CompressionTypes ct =
								(CompressionTypes)reader["CompressionTypeID"].
								                  GetSafeInt();
							interactionID = reader["InteractionID"].
							                GetSafeInt();

							// Unknown compression logs and skips the row: neither a raw entry nor
							// a date range is added for it, and rc turns false for the whole call.
							if (ct != CompressionTypes.Unknown)
							{
								imTherapyData = Compression.Compression.
								                          Decompress((byte[])reader[
								                            "TherapyData"], ct);
								version = reader[
								             "Version"].
								          GetSafeInt();

								storedType =
									(StoredTherapyDataTypes)reader[
									                        "SerializedType"].
									                        GetSafeInt();
								transportType =
									MapDownloadSourceIDToTransportType(
									                                   reader["DownloadSourceID"].
									                                   GetSafeInt());

								unitSerial = reader[
								             "UnitSerial"].
								             GetSafeString();
								unitModel = reader[
								            "UnitModel"].
								            GetSafeString();
								deviceFirmwareVersion = reader[
                                                          "DeviceFirmwareVersion"].
                                                        GetSafeString();
								
								// Suspect is read per row and copied onto the wrapper only, never
								// onto the deserialized PTD container.
								isSuspect = reader["Suspect"].GetSafeBoolean();

								// The range is added before the blob is deserialized. If
								// deserialization throws, downloadDateRanges can hold one more
								// entry than ptddrs, so pairing by InteractionID is sturdier than
								// pairing by index.
								DateTime minSessionTime = reader["FirstSessionTime"].GetSafeDateTime();
								DateTime maxSessionTime = reader["LastSessionTime"].GetSafeDateTime();
								downloadDateRanges.Add(new DownloadDateRange()
								{
									StartDate = minSessionTime, EndDate = maxSessionTime, InteractionID = interactionID
								});

								PatientTherapyDeviceDataRaw ptddr =
									new PatientTherapyDeviceDataRaw();

								ptddr.StoredTherapyDataType = storedType;
								  ptddr.InteractionID = interactionID;
								// DownloadIsSuspect is set only by this overload; the other load
								// methods leave it at the wrapper's default.
								ptddr.DownloadIsSuspect = isSuspect;

								if (storedType == StoredTherapyDataTypes.
								                  PatientTherapyDeviceDataBMV10
								  )
								{
									PatientTherapyDeviceData data = null;
									EncoreTypeSerializer.DeSerializePTD(
									                                    new ImEncoreVersioned { Version = version, VersionedType = storedType, SerializedData = imTherapyData },
									                                    ref data);

									data.DownloadInteractionID = interactionID;
									data.TransportSource = transportType;
									data.SerialNumber = unitSerial;
									data.ModelNumber = unitModel;
								    data.DeviceFirmwareVersion = deviceFirmwareVersion;

									ptddr.PTD = data;
								}
								else
								{
									ptddr.RawTherapyData = imTherapyData;
									ptddr.TransportType = transportType;
									ptddr.SerialNumber = unitSerial;
									ptddr.ModelNumber = unitModel;
								    ptddr.DeviceFirmwareVersion = deviceFirmwareVersion;
								}

								// A row reaches the list only after deserialization and metadata
								// copying succeed, so every entry here is complete for its chosen
								// form.
								ptddrs.Add(ptddr);
							}
							else
							{
								rc = false;
								Log.LogError("Invalid compression type",
								             MethodBase.GetCurrentMethod().
								                        DeclaringType);
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				rc = false;
				// The message carries the patient ID only; the start and end dates are not logged.
				Log.LogError("Unable to get patient's PTD by patient id. The patient ID is  :" + patientID, ex, MethodBase.GetCurrentMethod().DeclaringType);
			}
			finally
			{
				// The connection is released in finally, as in LoadByPatientID, after the reader
				// has been disposed.
				DBEncore.Disconnect();
			}
			return rc;
        }


          /// <summary>
          /// Saves the specified PTD.
          /// </summary>
          /// <param name="companyId">The company id.</param>
          /// <param name="interactionGuid">The interaction guid.</param>
          /// <param name="patientId">The patient id.</param>
          /// <param name="interactionDate">The interaction date.</param>
          /// <param name="lastUpdateTime">The last update time.</param>
          /// <param name="userName">Name of the user.</param>
	  /// <param name="createdBy">Created by.</param>
          /// <param name="ptd">The PTD.</param>
	  /// <param name="maxAppSessionID">AppSessionID for the last session in this PTD.</param>
	  /// <param name="lastUnitModeID">UnitModeID for the last session in this PTD.</param>
	  /// <param name="newInteractionId">The interaction id.</param>
          /// <returns></returns>
        public bool Save(int companyId, Guid interactionGuid, int patientId,
                         DateTime interactionDate, DateTime? lastUpdateTime, string userName, Person createdBy,
                         PatientTherapyDeviceData ptd,
			 uint maxAppSessionID, short lastUnitModeID, out int newInteractionId)
        {
          // Delegates with no raw bytes and the BMV10 type, so the stored therapy blob is produced
          // by serializing ptd itself.
          return Save(companyId, interactionGuid, patientId,
                      interactionDate, lastUpdateTime, userName, createdBy, ptd,
                      out newInteractionId,
                      null, StoredTherapyDataTypes.PatientTherapyDeviceDataBMV10,
		      maxAppSessionID, lastUnitModeID);
        }

          /// <summary>
          /// Saves the specified PTD.
          /// </summary>
          /// <param name="companyId">The company id.</param>
          /// <param name="interactionGuid">The interaction guid.</param>
          /// <param name="patientId">The patient id.</param>
          /// <param name="interactionDate">The interaction date.</param>
          /// <param name="lastUpdateTime">The last update time.</param>
          /// <param name="userName">Name of the user.</param>
	  /// <param name="createdBy">Created by.</param>
	  /// <param name="ptd">The PTD.</param>
	  /// <param name="newInteractionId">The interaction id.</param>
	  /// <param name="rawTherapyData">Raw therapy data (for raw transfers)</param>
	  /// <param name="dataType">StoredTherapyDataType of the data</param>
	  /// <param name="maxAppSessionID">AppSessionID for the last session in this PTD.</param>
	  /// <param name="lastUnitModeID">UnitModeID for the last session in this PTD.</param>
	  public bool Save(int companyId, Guid interactionGuid, int patientId,
	                   DateTime interactionDate, DateTime? lastUpdateTime, string userName, Person createdBy,
	                   PatientTherapyDeviceData ptd, out int newInteractionId, byte[] rawTherapyData, StoredTherapyDataTypes dataType,
			   uint maxAppSessionID, short lastUnitModeID)
	  {
	    // rc starts false and is set only from the second Save's result. Exceptions bypass it and
	    // leave the method wrapped in DataAccessException.
	    bool rc = false;
	    try
			{
				// TherapyDeviceDataAccess is used here only to turn the container's transport and
				// data-source enums into the IDs the procedure takes. It is disposed as soon as
				// the interaction insert finishes.
				using (TherapyDeviceDataAccess tddda = new TherapyDeviceDataAccess())
				{
					using (
					  ISqlCommandWrapper cmd =
							DBEncore.CreateCommand("InsertRDASInteraction"))
					{
						cmd.AddInParameter("@UserName",
						                   SqlDbType.NVarChar,
						                   userName);
						// The container's StartRange and EndRange become @FirstSessionTime and
						// @LastSessionTime, the same names as the columns LoadByTimeSpan reads
						// back into each DownloadDateRange.
						cmd.AddInParameter("@FirstSessionTime",
						                   SqlDbType.DateTime,
						                   ptd.StartRange);

						cmd.AddInParameter("@LastSessionTime",
						                   SqlDbType.DateTime,
						                   ptd.EndRange);

						// A missing person, or one whose Id is zero or negative, is sent as SQL
						// NULL. Example: Id 0 stores NULL and Id 17 stores 17.
						if (createdBy != null && createdBy.Id > 0)
						{
							cmd.AddInParameter("@CreatedBy", SqlDbType.Int, createdBy.Id);
						}
						else
						{
							cmd.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
						}
						
						// The interaction type is cast to int to pass the enum value into the
						// TinyInt parameter.
						cmd.AddInParameter("@InteractionTypeID",
						                   SqlDbType.TinyInt,
						                   (int)InteractionTypes.PTD); //PTD
						cmd.AddInParameter("@PatientID",
						                   SqlDbType.Int,
						                   patientId);
						cmd.AddInParameter("@UnitSerial",
						                   SqlDbType.NVarChar,
						                   ptd.SerialNumber);
						cmd.AddInParameter("@UnitModel",
						                   SqlDbType.NVarChar,
						                   ptd.ModelNumber);
					    cmd.AddInParameter("@DeviceFirmwareVersion",
					                       SqlDbType.NVarChar,
					                       ptd.DeviceFirmwareVersion);
						// The transport and data-source enums are stored as IDs through
						// mapTransportType and mapDeviceDataSource. The loads in this class read
						// DownloadSourceID back but never FormatID.
						cmd.AddInParameter("@DownloadSourceID",
						                   SqlDbType.TinyInt,
						                   tddda.mapTransportType(ptd.TransportSource));
						cmd.AddInParameter("@FormatID",
						                   SqlDbType.SmallInt,
						                   tddda.mapDeviceDataSource(ptd.DataSource));
						//Encore Access Point Cellular use ModemEncoreID
						if (!string.IsNullOrEmpty(ptd.ModemEncoreID))
						{
							// @EncoreID is added only when the modem ID is non-empty; otherwise
							// the parameter is left off entirely rather than sent as NULL.
							cmd.AddInParameter("@EncoreID", SqlDbType.NVarChar,
							                   ptd.ModemEncoreID);
						}

            // An empty Guid means no GUID was supplied and is sent as NULL.
            if (interactionGuid == Guid.Empty)
						{
							cmd.AddInParameter("@InteractionGUID",
							                   SqlDbType.UniqueIdentifier, DBNull.Value);
						}
						else
						{
							cmd.AddInParameter("@InteractionGUID",
							                   SqlDbType.UniqueIdentifier, interactionGuid);
						}

						// A date for which IsSqlDateTime returns false is sent as NULL instead of
						// its value.
						if (interactionDate.IsSqlDateTime())
						{
							cmd.AddInParameter("@InteractionTime",
							                   SqlDbType.DateTime, interactionDate);
						}
						else
						{
							cmd.AddInParameter("@InteractionTime",
							                   SqlDbType.DateTime, DBNull.Value);
						}

					  // A null lastUpdateTime is sent as SQL NULL; otherwise the held value is
					  // passed.
					  if (lastUpdateTime.HasValue)
					  {
					    cmd.AddInParameter("@LastUpdateTime",
					                       SqlDbType.DateTime, lastUpdateTime);
					  }
					  else
					  {
					    cmd.AddInParameter("@LastUpdateTime",
					                       SqlDbType.DateTime, DBNull.Value);
					  }

					  // maxAppSessionID is a uint and is sent as BigInt, because its full range,
					  // up to 4294967295, exceeds the signed 32-bit SQL Int.
					  cmd.AddInParameter("@MaxAppSessionID", SqlDbType.BigInt, maxAppSessionID);
					  cmd.AddInParameter("@LastUnitModeID", SqlDbType.SmallInt, lastUnitModeID);

					  cmd.AddOutParameter("@InteractionID", SqlDbType.Int);

						DBEncore.ExecuteNonQuery(cmd);
						// The new interaction ID comes back as an output parameter and is written
						// onto ptd, so the waveform rows and the therapy row saved next carry it.
						newInteractionId =
							cmd.GetParameterValue("@InteractionID").GetSafeInt();

						ptd.DownloadInteractionID = newInteractionId;
					}
               	}

				// The second phase runs after the command and helper are disposed. If it returns
				// false or throws, the interaction row inserted above stays, because nothing in
				// this method removes it.
				rc = Save(newInteractionId, ptd, rawTherapyData, dataType);

				if (rc)
            {
              rc = true;
				}
				else
				{
				  return false;
				}
			}
			catch (System.Exception ex)
			{
				// Every exception, including a DataAccessException from the inner Save, is wrapped
				// again with the patient ID. intId shows whatever DownloadInteractionID ptd held
				// at the moment of failure, so it is the old value if the insert itself failed.
				throw new DataAccessException("Could not create interaction id for patient " + patientId + " intId " + ptd.DownloadInteractionID, ex);
			}

			return rc;
		}


	  /// <summary>
	  /// Saves the specified PTD container.
	  /// </summary>
	  /// <param name="existingInteractionId">The interaction id.</param>
	  /// <param name="ptd">The PTD.</param>
	  public bool Save(int existingInteractionId, PatientTherapyDeviceData ptd)
		{
	    // Shortcut for an interaction that already exists: ptd is serialized as BMV10 with no raw
	    // bytes.
	    return Save(existingInteractionId, ptd, null, StoredTherapyDataTypes.PatientTherapyDeviceDataBMV10);
	  }

	  /// <summary>
	  /// Saves the specified PTD container.
	  /// </summary>
	  /// <param name="existingInteractionId">The interaction id.</param>
	  /// <param name="ptd">The PTD.</param>
	  /// <param name="rawTherapyData">Raw therapy data to save from raw upload </param>
	  /// <param name="dataType">Raw therapy data type </param>
	  public bool Save(int existingInteractionId, PatientTherapyDeviceData ptd, byte[] rawTherapyData, StoredTherapyDataTypes dataType)
	  {
			try
			{
        // Waveforms are saved first because SaveWaveFormFromPTD sets ptd.ChannelSets to null once
        // its rows are built. ptd is then serialized below without its channels, which are kept
        // only as waveform rows. A null or empty ChannelSets skips this step.
        if (ptd.ChannelSets != null && (ptd.ChannelSets.Count > 0))
        {
          // The ID is copied onto ptd because SaveWaveFormFromPTD reads it for the company lookup
          // and for every waveform row.
          ptd.DownloadInteractionID = existingInteractionId;
          PatientTherapyDeviceData ptdWithoutChannels;
          // A false result from the waveform step stops before any therapy data row is written.
          if (!SaveWaveFormFromPTD(ptd, out ptdWithoutChannels))
            return false;
        }

			  bool rc = false;
				CompressionTypes ct;

				using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertTherapyData"))
				{
					cmd.AddInParameter("@InteractionID", SqlDbType.Int, existingInteractionId);

					// Therapy data compression is configured separately from waveform compression,
					// again with a default of DeflateCompressed. The chosen type is saved in
					// @CompressionTypeID so loads can decompress each row the way it was written.
					ct = (CompressionTypes)Encore.Utilities.Config.GetInt(
					  "TherapyDataCompressionType", (int)CompressionTypes.DeflateCompressed);
					// BMV10 stores the serializer's output with its version number. Any other type
					// stores the caller's rawTherapyData, changed only by compression, with
					// version 0; loads then return such rows as raw bytes rather than parsing
					// them.
					if (dataType == StoredTherapyDataTypes.PatientTherapyDeviceDataBMV10)
					{
						//Serialize and Compress.
						ImEncoreVersioned serData;
						// Serialize reads ptd after its channel sets were cleared above, so the
						// blob holds the download without waveform channels.
						EncoreTypeSerializer.Serialize(ptd, out serData);

						cmd.AddInParameter("@Version", SqlDbType.Int, serData.Version);
						cmd.AddInParameter("@TherapyData", SqlDbType.VarBinary, Compression.Compression.Compress(serData.SerializedData, ct));
					}
					else //raw data
					{
						cmd.AddInParameter("@Version", SqlDbType.Int, 0);
						cmd.AddInParameter("@TherapyData", SqlDbType.VarBinary, Compression.Compression.Compress(rawTherapyData, ct));
					}

					// The stored type and compression ID written here are what the load methods
					// read back to decide how to decompress and whether to parse.
					cmd.AddInParameter("@SerializedType", SqlDbType.TinyInt, (int)dataType);
					cmd.AddInParameter("@CompressionTypeID", SqlDbType.TinyInt, (int)ct);

					DBEncore.ExecuteNonQuery(cmd);

					// rc becomes true only after ExecuteNonQuery returns; a failure throws and is
					// wrapped below instead of returning false.
					rc = true;
				}

				return rc;
			}
			catch (System.Exception ex)
			{
				// Insert failures leave as DataAccessException with the interaction ID, which the
				// thirteen-argument Save catches and wraps again.
				throw new DataAccessException("Could not insert therapy data into warehouse" + " for intId " + existingInteractionId.ToString(), ex);
			}
		}
		#endregion

		#region IPTDDataAccess Members

		/// <summary>
		/// Returns the GUID and patient ID from the first row GetInteractionByID yields. With no
		/// rows, the default pair comes back: Guid.Empty and 0.
		/// </summary>
		public KeyValuePair<Guid, int> GetInteractionById(int interactionId)
		{
			try
			{
				using (ISqlCommandWrapper baseCmd = DBEncore.CreateCommand("GetInteractionByID"))
				{
					baseCmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionId);

					using (IDataReader reader = DBEncore.GetDataReader(baseCmd))
					{
						// The loop returns on its first pass, so at most one row is ever read; the
						// finally block still disconnects before the value reaches the caller.
						while (reader.Read())
						{
							return new KeyValuePair<Guid, int>(reader["InteractionGUID"].GetSafeGuid(),
																reader["PatientID"].GetSafeInt());
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Errors here are thrown rather than logged, unlike the LoadBy methods.
				throw new DataAccessException("Could not retrieve interaction guid by id, exception executing or processing results from GetInteractionGuidById", ex);
			}
			finally
			{
				DBEncore.Disconnect();
			}

			return default(KeyValuePair<Guid, int>);
		}

        /// <summary>
        /// Collects every waveform channel of the listed app sessions for one patient on one
        /// storage day, keyed by app session ID. This name differs from the interaction-keyed
        /// GetAllWaveformChannels below only in the case of the F.
        /// </summary>
        public bool GetAllWaveFormChannels(int patientId, DateTime dayStorageDate, List<uint> appSessions,
          out IDictionary<uint, List<Channel>> waveFormSessions)
        {
            bool rc = true;
            // One ImEncoreVersioned is reused for every row; each decoded row overwrites its
            // bytes, version and type before deserializing.
            ImEncoreVersioned serData = new ImEncoreVersioned();
            waveFormSessions = new
                Dictionary<uint, List<Channel>>();

            try
            {
                int companyID = 0;
                using (TherapyDeviceDataAccess tddda = new TherapyDeviceDataAccess())
                {
                    // The company ID is looked up from the patient first because
                    // GetWaveFormDataByAppSession takes it together with the patient and day.
                    companyID = tddda.GetCompanyIDWithPatientId(patientId);
                }

                CompressionTypes ct = CompressionTypes.Unknown;
                // The session IDs are sent as a dbo.udtGenBigIDs table parameter with one row per
                // ID, each uint widened to long for the ID column. Example: sessions [7, 9] become
                // two rows with ID 7 and ID 9.
                using (DataTable dt = new DataTable("udtGenBigIDs"))
                {
                  dt.Columns.Add("ID",
                                   typeof(long));

                  foreach (var appSessionId in appSessions)
                  {
                    var dr = dt.NewRow();
                    dr["ID"] = (long)appSessionId;
                    dt.Rows.Add(dr);
                  }

                    using (
                      ISqlCommandWrapper cmd =
                        DBEncore.CreateCommand("GetWaveFormDataByAppSession"))
                    {
                        cmd.AddInParameter("@CompanyID",
                          SqlDbType.SmallInt, companyID);
                        cmd.AddInParameter("@PatientID",
                          SqlDbType.Int, patientId);
                        cmd.AddInParameter("@DayStorageDate",
                          SqlDbType.Date, dayStorageDate);
                        cmd.AddInParameter("@AppSessions",
                          "dbo.udtGenBigIDs", dt);

                        using (
                          IDataReader reader =
                            DBEncore.GetDataReader(
                              cmd))
                        {
                            List<Channel> chList;
                            while (reader.Read())
                            {
                                ct = (CompressionTypes)reader["CompressionTypeID"].
                                                  GetSafeInt();
                                chList = new List<Channel>();

                                // If the compression type is Unknown, a log entry is written and
                                // the row is skipped, so no earlier row's bytes are deserialized
                                // again.
                                if (ct != CompressionTypes.Unknown)
                                {
                                    serData.SerializedData =
                                      Compression.Compression.
                                                 Decompress(
                                                              (byte[])reader[
                                                                "WaveFormData"
                                                                ],
                                                              ct);
                                }
                                else
                                {
                                    Log.LogError(
                                      "Invalid compression type",
                                      MethodBase.GetCurrentMethod()
                                                .DeclaringType);
                                    continue;
                                }

                                // Version and type are read only for rows that decompressed, so
                                // the serializer always receives matching bytes, version and type
                                // from the same row.
                                serData.Version = reader["Version"].GetSafeInt();
                                serData.VersionedType =
                                  (StoredTherapyDataTypes)
                                  reader[
                                    "SerializedType"].
                                    GetSafeInt();

                                // AppSessionID is read as a 64-bit value and cast to uint. Saves
                                // store it from a uint key widened to long, so a stored value like
                                // 4000000000 reads back unchanged.
                                uint appSessionID =
                                  (uint)
                                  reader["AppSessionID"].
                                    GetSafeInt64();

                                // A period-typed row holds a whole channel list for the session
                                // and fills chList directly. Any other type holds a single
                                // channel, which is appended to that session's list.
                                if (serData.VersionedType ==
                                    StoredTherapyDataTypes.
                                      PatientTherapyDeviceDataPeriod)
                                {
                                    //De serialize waveForm data.
                                    var serStatus =
                                        Zentevik.Obtedex.TherapyDataContainers.
                                               Serialization.EncoreTypeSerializer.DeSerializeChannels(
                                          serData, ref chList);

                                    if (serStatus ==
                                        EncoreSerializationStatus.
                                          ConversionSuccess)
                                    {
                                        // Dictionary.Add throws on a key already present, so a
                                        // second period-typed row for the same session ends in the
                                        // catch, and the call returns false.
                                        waveFormSessions.Add(appSessionID,
                                          chList);
                                    }
                                    else
                                    {
                                        // A failed conversion stops reading at once. Sessions
                                        // already added stay in the dictionary, so callers must
                                        // check the return value before using the result.
                                        rc = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    //De serialize waveForm data.
                                    Channel channel;
                                    var serStatus =
                                        Zentevik.Obtedex.
                                               TherapyDataContainers.
                                               Serialization.
                                               EncoreTypeSerializer.
                                               DeSerializeChannel(
                                                                    serData,
                                                                    out
                                                                      channel);

                                    if (serStatus ==
                                        EncoreSerializationStatus.
                                               ConversionSuccess)
                                    {
                                        // Single-channel rows for the same session merge into one
                                        // list in reader order. Example: two such rows for session
                                        // 5 leave waveFormSessions[5] holding both channels.
                                        if (waveFormSessions.TryGetValue(
                                          appSessionID, out chList))
                                        {
                                            chList.Add(channel);
                                        }
                                        else
                                        {
                                            chList = new List<Channel>();
                                            chList.Add(channel);
                                            waveFormSessions.Add(appSessionID,
                                              chList);
                                        }
                                    }
                                    else
                                    {
                                        rc = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Any exception is logged with the patient ID and reported as false; the
                // dictionary keeps the entries added before it.
                Log.LogError(
                  "Unable to GetWaveFormDataByAppSession. The patient id is : " +
                  patientId, ex,
                  MethodBase.GetCurrentMethod().DeclaringType);

                rc = false;
            }
            finally
            {
                // Disconnect runs in finally, after the reader, command and table have been
                // disposed.
                DBEncore.Disconnect();
            }
            return rc;
        }

        /// <summary>
        /// Interaction-keyed read that also sends one PeriodicChannelTypeID, the same value
        /// SaveWaveFormFromPTD stores in each waveform row from ChannelType. Decoding and grouping
        /// work as in GetAllWaveFormChannels.
        /// </summary>
        public bool GetIndividualWaveformChannels(int interactionId, List<uint> appSessions, PeriodicChannelTypes channelType,
          out IDictionary<uint, List<Channel>> waveFormSessions)
        {
          bool rc = true;
          ImEncoreVersioned serData = new ImEncoreVersioned();
          waveFormSessions = new
            Dictionary<uint, List<Channel>>();

          try
          {
            CompressionTypes ct = CompressionTypes.Unknown;
            // No company lookup runs here; only the interaction ID, the channel type and the
            // session table are sent.
            using (DataTable dt = new DataTable("udtGenBigIDs"))
            {
              dt.Columns.Add("ID",
                             typeof(long));

              foreach (var appSessionId in appSessions)
              {
                var dr = dt.NewRow();
                dr["ID"] = (long)appSessionId;
                dt.Rows.Add(dr);
              }          

              using (
                ISqlCommandWrapper cmd =
                  DBEncore.CreateCommand("GetWaveFormDataByInteractionByChannel"))
              {
                cmd.AddInParameter("@InteractionID",
                  SqlDbType.Int, interactionId);
                // The enum is cast to byte to fit the TinyInt parameter; saved rows hold the same
                // enum as an int in PeriodicChannelTypeID.
                cmd.AddInParameter("@PeriodicChannelTypeID",
                  SqlDbType.TinyInt, (byte)channelType);
                cmd.AddInParameter("@AppSessions",
                  "dbo.udtGenBigIDs", dt);


                using (
                  IDataReader reader =
                    DBEncore.GetDataReader(
                      cmd))
                {
                  List<Channel> chList;
                  while (reader.Read())
                  {
                    ct = (CompressionTypes)reader["CompressionTypeID"].
                                          GetSafeInt();
                    // chList is created anew for each row, so a period-typed row gets its own list
                    // and no two sessions share one list object.
                    chList = new List<Channel>();

                    if (ct != CompressionTypes.Unknown)
                    {
                      serData.SerializedData =
                        Compression.Compression.
                                    Decompress(
                                                 (byte[])reader[
                                                   "WaveFormData"
                                                   ],
                                                 ct);
                    }
                    else
                    {
                      Log.LogError(
                        "Invalid compression type",
                        MethodBase.GetCurrentMethod()
                                  .DeclaringType);
                      // A skipped row leaves rc unchanged, so an Unknown compression type alone
                      // still lets this method return true.
                      continue;
                    }

                    serData.Version = reader["Version"].GetSafeInt();
                    serData.VersionedType =
                      (StoredTherapyDataTypes)
                      reader[
                        "SerializedType"].
                        GetSafeInt();

                    uint appSessionID =
                      (uint)
                      reader["AppSessionID"].
                        GetSafeInt64();

                    if (serData.VersionedType ==
                        StoredTherapyDataTypes.
                          PatientTherapyDeviceDataPeriod)
                    {
                      //De serialize waveForm data.
                      var serStatus =
                          Zentevik.Obtedex.TherapyDataContainers.
                                 Serialization.EncoreTypeSerializer.DeSerializeChannels(
                            serData, ref chList);

                      if (serStatus ==
                          EncoreSerializationStatus.
                            ConversionSuccess)
                      {
                        // As in the other waveform reads, a session key already present makes Add
                        // throw, which the catch turns into false.
                        waveFormSessions.Add(appSessionID,
                          chList);
                      }
                      else
                      {
                        rc = false;
                        break;
                      }
                    }
                    else
                    {
                      //De serialize waveForm data.
                      Channel channel;
                      var serStatus =
                          Zentevik.Obtedex.
                                 TherapyDataContainers.
                                 Serialization.
                                 EncoreTypeSerializer.
                                 DeSerializeChannel(
                                                      serData,
                                                      out
                                                        channel);

                      if (serStatus ==
                          EncoreSerializationStatus.
                                 ConversionSuccess)
                      {
                        // Single channels for one session gather under the same key, regardless of
                        // how many rows the procedure returns for it.
                        if (waveFormSessions.TryGetValue(
                          appSessionID, out chList))
                        {
                          chList.Add(channel);
                        }
                        else
                        {
                          chList = new List<Channel>();
                          chList.Add(channel);
                          waveFormSessions.Add(appSessionID, chList);

                        }
                      }
                      else
                      {
                        rc = false;
                        break;
                      }
                    }
                  }
                }
              }
            }
          }
          catch (System.Exception ex)
          {
            Log.LogError(
              "Uanble to execute GetWaveFormDataByInteraction. The interaction id is : " + interactionId,
              ex, MethodBase.GetCurrentMethod().DeclaringType);

            // A failure sets rc false while the dictionary keeps whatever was added before the
            // exception.
            rc = false;
          }
          finally
          {
            DBEncore.Disconnect();
          }
          return rc;
        }

      /// <summary>
      /// Patient-and-day variant of the by-channel read. The out dictionary comes before
      /// channelType here, the reverse of the interaction overload's parameter order.
      /// </summary>
      public bool GetIndividualWaveformChannels(int patientId, DateTime dayStorageDate, List<uint> appSessions, 
        out IDictionary<uint, List<Channel>> waveFormSessions, PeriodicChannelTypes channelType)
      {
        bool rc = true;
        ImEncoreVersioned serData = new ImEncoreVersioned();
        waveFormSessions = new
            Dictionary<uint, List<Channel>>();

        try
        {
          int companyID = 0;
          using (TherapyDeviceDataAccess tddda = new TherapyDeviceDataAccess())
          {
            // The company ID is fetched from the patient because
            // GetWaveFormDataByAppSessionByChannel takes it alongside patient, day and channel
            // type.
            companyID = tddda.GetCompanyIDWithPatientId(patientId);
          }

          CompressionTypes ct = CompressionTypes.Unknown;
          // The ID table is built the same way as in the other waveform reads, one long-typed row
          // per requested session.
          using (DataTable dt = new DataTable("udtGenBigIDs"))
          {
            dt.Columns.Add("ID",
                             typeof(long));

            foreach (var appSessionId in appSessions)
            {
              var dr = dt.NewRow();
              dr["ID"] = (long)appSessionId;
              dt.Rows.Add(dr);
            }

            using (
              ISqlCommandWrapper cmd =
                DBEncore.CreateCommand("GetWaveFormDataByAppSessionByChannel"))
            {
              cmd.AddInParameter("@CompanyID",
                SqlDbType.SmallInt, companyID);
              cmd.AddInParameter("@PatientID",
                SqlDbType.Int, patientId);
              cmd.AddInParameter("@DayStorageDate",
                SqlDbType.Date, dayStorageDate);
              cmd.AddInParameter("@PeriodicChannelTypeID",
                SqlDbType.TinyInt, (byte)channelType);
              cmd.AddInParameter("@AppSessions",
                "dbo.udtGenBigIDs", dt);

              using (
                IDataReader reader =
                  DBEncore.GetDataReader(
                    cmd))
              {
                List<Channel> chList;
                while (reader.Read())
                {
                  // Each row's own CompressionTypeID is used, so rows saved under different
                  // WaveformDataCompressionType settings can appear in one result.
                  ct = (CompressionTypes)reader["CompressionTypeID"].
                                    GetSafeInt();
                  chList = new List<Channel>();

                  if (ct != CompressionTypes.Unknown)
                  {
                    serData.SerializedData =
                      Compression.Compression.
                                  Decompress(
                                                (byte[])reader[
                                                  "WaveFormData"
                                                  ],
                                                ct);
                  }
                  else
                  {
                    Log.LogError(
                      "Invalid compression type",
                      MethodBase.GetCurrentMethod()
                                .DeclaringType);
                    continue;
                  }

                  serData.Version = reader["Version"].GetSafeInt();
                  serData.VersionedType =
                    (StoredTherapyDataTypes)
                    reader[
                      "SerializedType"].
                      GetSafeInt();

                  // The cast to uint restores the session key that SaveWaveFormFromPTD widened to
                  // long.
                  uint appSessionID =
                    (uint)
                    reader["AppSessionID"].
                      GetSafeInt64();

                  if (serData.VersionedType ==
                      StoredTherapyDataTypes.
                        PatientTherapyDeviceDataPeriod)
                  {
                    //De serialize waveForm data.
                    var serStatus =
                        Zentevik.Obtedex.TherapyDataContainers.
                               Serialization.EncoreTypeSerializer.DeSerializeChannels(
                          serData, ref chList);

                    if (serStatus ==
                        EncoreSerializationStatus.
                          ConversionSuccess)
                    {
                      waveFormSessions.Add(appSessionID,
                        chList);
                    }
                    else
                    {
                      // Reading stops at the first failed conversion, and the partly filled
                      // dictionary is returned with false.
                      rc = false;
                      break;
                    }
                  }
                  else
                  {
                    //De serialize waveForm data.
                    Channel channel;
                    var serStatus =
                        Zentevik.Obtedex.
                               TherapyDataContainers.
                               Serialization.
                               EncoreTypeSerializer.
                               DeSerializeChannel(
                                                    serData,
                                                    out
                                                      channel);

                    if (serStatus ==
                        EncoreSerializationStatus.
                               ConversionSuccess)
                    {
                      if (waveFormSessions.TryGetValue(
                        appSessionID, out chList))
                      {
                        chList.Add(channel);
                      }
                      else
                      {
                        chList = new List<Channel>();
                        chList.Add(channel);
                        waveFormSessions.Add(appSessionID, chList);

                      }
                    }
                    else
                    {
                      rc = false;
                      break;
                    }
                  }
                }
              }
            }
          }

        }
        catch (System.Exception ex)
        {
          // Any exception is logged with the patient ID and ends the call with false.
          Log.LogError(
            "Unable to GetWaveFormDataByAppSession. The patient id is : " +
            patientId, ex,
            MethodBase.GetCurrentMethod().DeclaringType);

          rc = false;
        }
        finally
        {
          DBEncore.Disconnect();
        }
        return rc;
      }

        /// <summary>
        /// Reads the last flow waveform date for a patient from one output parameter.
        /// lastWaveFormDate starts at DateTime.MinValue and keeps that value when the call throws,
        /// in which case false is returned.
        /// </summary>
        public bool GetLastFlowWaveFormDateByPatient(int patientId, out DateTime lastWaveFormDate)
        {
            bool isSuccess = true;
            lastWaveFormDate = DateTime.MinValue;

            try
            {
                // The procedure returns its answer as an output parameter, so ExecuteNonQuery is
                // used and no reader is opened.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetLastFlowWaveFormDateByPatient"))
                {
                    cmd.AddInParameter("@PatientId", SqlDbType.Int, patientId);

                    cmd.AddOutParameter("@LastWaveFormDate", SqlDbType.DateTime);

                    DBEncore.ExecuteNonQuery(cmd);

                    lastWaveFormDate = cmd.GetParameterValue("LastWaveFormDate").GetSafeDateTime();
                }
            }
            catch (System.Exception ex)
            {
                Log.LogError("Could not retrieve last waveform date for patient: " + patientId, ex, MethodBase.GetCurrentMethod().DeclaringType);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Interaction-keyed counterpart of GetAllWaveFormChannels: only the interaction ID and the
        /// session table are sent, so no company lookup runs first. It decodes and groups rows the
        /// same way.
        /// </summary>
        public bool GetAllWaveformChannels(int interactionId, List<uint> appSessions,
          out IDictionary<uint, List<Channel>> waveFormSessions)
        {
            bool rc = true;
            ImEncoreVersioned serData = new ImEncoreVersioned();
            waveFormSessions = new
                Dictionary<uint, List<Channel>>();

            try
            {
                CompressionTypes ct = CompressionTypes.Unknown;
                using (DataTable dt = new DataTable("udtGenBigIDs"))
                {
                  dt.Columns.Add("ID",
                                   typeof(long));

                  // Each requested uint session ID is widened to long for the dbo.udtGenBigIDs ID
                  // column.
                  foreach (var appSessionId in appSessions)
                  {
                    var dr = dt.NewRow();
                    dr["ID"] = (long)appSessionId;
                    dt.Rows.Add(dr);
                  }

                  
                    using (
                      ISqlCommandWrapper cmd =
                        DBEncore.CreateCommand("GetWaveFormDataByInteraction"))
                    {
                        cmd.AddInParameter("@InteractionID",
                          SqlDbType.Int, interactionId);
                        cmd.AddInParameter("@AppSessions",
                          "dbo.udtGenBigIDs", dt);


                        using (
                          IDataReader reader =
                            DBEncore.GetDataReader(
                              cmd))
                        {
                            List<Channel> chList;
                            while (reader.Read())
                            {
                                ct = (CompressionTypes)reader["CompressionTypeID"].
                                                  GetSafeInt();
                                chList = new List<Channel>();

                                // A row with an unreadable compression type is logged and passed
                                // over without changing rc.
                                if (ct != CompressionTypes.Unknown)
                                {
                                    serData.SerializedData =
                                      Compression.Compression.
                                                 Decompress(
                                                              (byte[])reader[
                                                                "WaveFormData"
                                                                ],
                                                              ct);
                                }
                                else
                                {
                                    Log.LogError(
                                      "Invalid compression type",
                                      MethodBase.GetCurrentMethod()
                                                .DeclaringType);
                                    continue;
                                }

                                serData.Version = reader["Version"].GetSafeInt();
                                serData.VersionedType =
                                  (StoredTherapyDataTypes)
                                  reader[
                                    "SerializedType"].
                                    GetSafeInt();

                                // Session keys are rebuilt from the 64-bit column with the same
                                // uint cast the other waveform reads use.
                                uint appSessionID =
                                  (uint)
                                  reader["AppSessionID"].
                                    GetSafeInt64();

                                if (serData.VersionedType ==
                                    StoredTherapyDataTypes.
                                      PatientTherapyDeviceDataPeriod)
                                {
                                    //De serialize waveForm data.
                                    var serStatus =
                                        Zentevik.Obtedex.TherapyDataContainers.
                                               Serialization.EncoreTypeSerializer.DeSerializeChannels(
                                          serData, ref chList);

                                    if (serStatus ==
                                        EncoreSerializationStatus.
                                          ConversionSuccess)
                                    {
                                        // A duplicate period-typed session key makes Add throw,
                                        // which the catch reports as false.
                                        waveFormSessions.Add(appSessionID,
                                          chList);
                                    }
                                    else
                                    {
                                        rc = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    //De serialize waveForm data.
                                  Channel channel;
                                    var serStatus =
                                        Zentevik.Obtedex.
                                               TherapyDataContainers.
                                               Serialization.
                                               EncoreTypeSerializer.
                                               DeSerializeChannel(
                                                                    serData,
                                                                    out
                                                                      channel);

                                    if (serStatus ==
                                        EncoreSerializationStatus.
                                               ConversionSuccess)
                                    {
                                        // Single channels for the same session are appended to one
                                        // list, so each key can hold several channels.
                                        if (waveFormSessions.TryGetValue(
                                          appSessionID, out chList))
                                        {
                                            chList.Add(channel);
                                        }
                                        else
                                        {
                                            chList = new List<Channel>();
                                            chList.Add(channel);
                                            waveFormSessions.Add(appSessionID,
                                              chList);
                                        }
                                    }
                                    else
                                    {
                                        rc = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                
            }
            catch (System.Exception ex)
            {
                Log.LogError(
                  "Uanble to execute GetWaveFormDataByInteraction. The interaction id is : " + interactionId,
                  ex, MethodBase.GetCurrentMethod().DeclaringType);

                // Exceptions are logged with the interaction ID and turned into a false return;
                // entries added earlier remain.
                rc = false;
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return rc;
        }


        #endregion


		/// <summary>
		/// Reads the channel type from a PeriodicChannel or a CompressedChannel, checked in that
		/// order. Any other Channel subtype, or a null channel, gives Unknown, which makes
		/// SaveWaveFormFromPTD reject the whole save.
		/// </summary>
		private PeriodicChannelTypes ChannelType(Channel channel)
		{
      PeriodicChannelTypes channelType = PeriodicChannelTypes.Unknown;

      PeriodicChannel pc = channel as PeriodicChannel;
		  if (pc != null)
		  {
        channelType = pc.ChannelInfo.ChannelType;
      }
      else
      {
        CompressedChannel cc = channel as CompressedChannel;
        if (cc != null)
        {
          channelType = cc.ChannelInfo.ChannelType;
        }
      }
      return channelType;
    }

        /// <summary>
        /// Turns every channel of every session into one row of a dbo.udtWaveForms table and
        /// inserts them with a single InsertWaveForms call. Rows are sent only after every channel
        /// has been serialized and typed, so a serialization failure or an unknown channel type
        /// writes nothing.
        /// </summary>
        private bool SaveWaveFormFromPTD(PatientTherapyDeviceData ptd,
                                         out PatientTherapyDeviceData
                                           ptdWithoutChannels)
        {
        	// serData is reused for every channel and refilled through the ref parameter on each
        	// Serialize call.
        	ImEncoreVersioned serData = default(ImEncoreVersioned);
            IDictionary<uint, List<Channel>> channelSets = ptd.ChannelSets;
            ptdWithoutChannels = null;

            if (channelSets != null)
            {
                EncoreSerializationStatus serStatus;
                try
                {
                    const bool rc = true;

                    // The DataTable is passed as dbo.udtWaveForms, so its column order and types
                    // must line up with that table type's definition.
                    using (DataTable dtInsert = new DataTable("udtWaveForms"))
                    {
                        dtInsert.Columns.Add("CompanyID",
                                             typeof(int));
                        dtInsert.Columns.Add("InteractionID",
                                             typeof(int));
                        dtInsert.Columns.Add("AppSessionID",
                                             typeof(long));
                        dtInsert.Columns.Add("WaveFormData",
                                             typeof(byte[]));
                        dtInsert.Columns.Add("Version",
                                             typeof(int));
                        dtInsert.Columns.Add("SerializedType",
                                             typeof(int));
                        dtInsert.Columns.Add("CompressionTypeID",
                                             typeof(int));
                        dtInsert.Columns.Add("PeriodicChannelTypeID",
                                             typeof(int));

                        //Get the companyID out of the DB.
                        int companyID = 0;
                        using (TherapyDeviceDataAccess tddda = new TherapyDeviceDataAccess())
                        {
                            // The company is looked up by interaction ID, so DownloadInteractionID
                            // must already be set; both Save paths set it before calling here.
                            companyID = tddda.GetCompanyIDWithInteractionId(ptd.DownloadInteractionID);
                        }

                        CompressionTypes ct;

                        // The compression type comes from configuration, with a default of
                        // DeflateCompressed, and is stored with each row. Readers decompress using the
                        // stored CompressionTypeID, so changing the setting does not affect rows
                        // already saved.
                        ct = (CompressionTypes)Encore.Utilities.Config.GetInt("WaveformDataCompressionType", (int)CompressionTypes.DeflateCompressed);

                        // Example: session 3 with two channels and session 4 with one channel
                        // produce three rows, each with its session as AppSessionID and its own
                        // PeriodicChannelTypeID.
                        foreach (var channelSet in channelSets)
                        {
                            foreach (var channel in channelSet.Value)
                            {

                                // Serialize takes the session key along with the channel. Any
                                // status other than ConversionSuccess returns false before
                                // anything is inserted and leaves ptd.ChannelSets as it was.
                                serStatus =
                                    EncoreTypeSerializer.
                                                        Serialize(
                                                                    channelSet.
                                                                      Key,
                                                                    channel,
                                                                    ref
                                                                      serData);

                                if (serStatus !=
                                    EncoreSerializationStatus.
                                      ConversionSuccess)
                                {
                                    return false;
                                }

                                var dr = dtInsert.NewRow();
                                dr["CompanyID"] = companyID;
                                dr["InteractionID"] = ptd.DownloadInteractionID;
                                dr["Version"] = serData.Version;
                                dr["SerializedType"] = (int)serData.VersionedType;
                                // The uint session key is widened to long to match the long
                                // AppSessionID column; readers cast it back to uint.
                                dr["AppSessionID"] =
                                  (long)channelSet.Key;

                                //Compress SerializedData.
                                dr["WaveFormData"] =
                                  Compression.Compression.
                                             Compress(
                                                        serData.SerializedData,
                                                        ct);

                                dr["CompressionTypeID"] = (int)ct;

                                // Each row needs a known PeriodicChannelTypeID, which the
                                // by-channel reads pass to their procedures. A channel whose type
                                // resolves to Unknown ends the whole save with false and no rows
                                // inserted.
                                var channelType = ChannelType(channel);
                                if (channelType != PeriodicChannelTypes.Unknown)
                                {
                                  dr["PeriodicChannelTypeID"] = (int)channelType;
                                }
                                else
                                {
                                  serStatus = EncoreSerializationStatus.NotSupported;
                                  return false;
                                }

                                dtInsert.Rows.Add(dr);
                            }
                        }

                        // ChannelSets is cleared before the insert runs, so if InsertWaveForms
                        // throws, ptd has already lost its channels. The out value is this same
                        // object, not a copy.
                        ptd.ChannelSets = null;
                        ptdWithoutChannels = ptd;

                        //Insert waveForms data.

                        using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertWaveForms"))
                        {
                            cmd.AddInParameter("@WaveForms",
                              "dbo.udtWaveForms", dtInsert);


                            // All rows go to the database in one call, after the table has been
                            // fully built.
                            DBEncore.ExecuteNonQuery(cmd);
                        }
                    }

                    return rc;
                }
                catch (System.Exception ex)
                {
                	Log.LogError(
					  "Unable to save wave forms from PTD. The interaction id is : " + ptd.DownloadInteractionID,
					  ex, MethodBase.GetCurrentMethod().DeclaringType);
                    // Exceptions, including those from the company lookup and the insert, are
                    // logged with the interaction ID and become false, which makes the calling
                    // Save return false without throwing.
                    return false;
                }
            }
            // A null ChannelSets has nothing to save and counts as success.
            return true;
        }

	      /// <summary>
	      /// Converts stored DownloadSourceID values (DalTransportTypes) into transport types, and any other
	      /// value into Unknown. These IDs need to stay in agreement with the mapping the save path
	      /// uses through mapTransportType, or loaded downloads will report the wrong transport.
	      /// </summary>
	      public static TransportTypes
      MapDownloadSourceIDToTransportType(int downloadSourceID)
    {
      // tt starts as Unknown, and the default case also sets Unknown, so any ID not listed below
      // yields Unknown.
      TransportTypes tt = TransportTypes.Unknown;

      switch (downloadSourceID)
        {
            // Each case compares against a DalTransportTypes value cast to int, the same kind of
            // ID the save path writes into @DownloadSourceID.
            case (int)DalTransportTypes.USB:
        tt = TransportTypes.USB;
        break;
            // The enum names differ across this mapping: a stored Modem ID loads as Serial and a
            // Network ID loads as Ethernet, so pairs must be looked up here rather than matched by
            // name.
            case (int)DalTransportTypes.Modem:
                tt = TransportTypes.Serial;
                break;
            case (int)DalTransportTypes.Network:
                tt = TransportTypes.Ethernet;
                break;
            // A stored ManualImport ID loads as SmartCard.
            case (int)DalTransportTypes.ManualImport:
                tt = TransportTypes.SmartCard;
                break;
            // A stored Hosting ID loads as RoHIAPI.
            case (int)DalTransportTypes.Hosting:
                tt = TransportTypes.RoHIAPI;
                break;
            // Unlisted IDs, including zero and negative values, fall through to Unknown instead of
            // throwing.
            default:
        tt = TransportTypes.Unknown;
                break;
        }
      return tt;
    }
  }
}
