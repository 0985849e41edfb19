/*
 * Looks up modem records in the Encore database and turns each returned row into a Modem.
 * GetModems picks a named command from the search filter and passes it to BuildModemList.
 * BuildModemList reads every row and then disconnects DBEncore in its finally block. Any failure
 * reaches the caller as a DataAccessException.
 */
using System;
using System.Collections.Generic;
using Encore.DAL.Interface.ProductSupport;
using System.Diagnostics.CodeAnalysis;
using Encore.SqlServer.Contract;
using Encore.Exception;
using System.Data;
using Encore.DataContainers.RDAS;
using Encore.DataContainers;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.ProductSupport
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class ModemDataAccess : DALBase, IModemDataAccess
    {

        #region ImodemDataAccess Members

        public IList<Modem> GetModems(ModemSearchFilterType filterType, string filterValue)
        {
            List<Modem> mList;
            try
            {
                ISqlCommandWrapper cmd;
                // A null or empty filterValue ignores filterType and runs the unfiltered GetModems
                // command.
                if (string.IsNullOrEmpty(filterValue))
                {
                    cmd = DBEncore.CreateCommand("GetModems");
                }
                else
                {
                    // Each filter type has its own command with a single NVarChar parameter
                    // carrying filterValue. An unrecognised filter type falls back to the
                    // unfiltered GetModems, so a bad filter returns every modem rather than none.
                    switch (filterType)
                    {
                        case ModemSearchFilterType.EncoreID:
                            cmd = DBEncore.CreateCommand("GetModemByEncoreID");
                            cmd.AddInParameter("@EncoreID", SqlDbType.NVarChar, filterValue);
                            break;
                        case ModemSearchFilterType.ModemSerialNumber:
                            cmd = DBEncore.CreateCommand("GetModemByModemSerialNumber");
                            cmd.AddInParameter("@ModemSerialNumber", SqlDbType.NVarChar, filterValue);
                            break;
                        case ModemSearchFilterType.DeviceSerialNumber:
                            cmd = DBEncore.CreateCommand("GetModemByDeviceSerialNumber");
                            cmd.AddInParameter("@DeviceSerialNumber", SqlDbType.NVarChar, filterValue);
                            break;
                        case ModemSearchFilterType.SIMNumber:
                            cmd = DBEncore.CreateCommand("GetModemBySIMNumber");
                            cmd.AddInParameter("@SIMNumber", SqlDbType.NVarChar, filterValue);
                            break;
                        default:
                            cmd = DBEncore.CreateCommand("GetModems");
                            break;
                    }
                }

                mList = BuildModemList(cmd);
                cmd.Dispose();

            }
            catch (System.Exception ex)
            {
                // Every exception is rethrown as a DataAccessException with the original kept as
                // the inner exception, so callers catch one type. This includes errors from
                // building the command as well as from reading.
                throw new DataAccessException("Could not get modem list", ex);
            }

            return mList;
        }

        private List<Modem> BuildModemList(ISqlCommandWrapper cmd)
        {
            var modemList = new List<Modem>();

            try
            {
                // The using block closes the reader before the finally block disconnects.
                using (IDataReader dr = DBEncore.GetDataReader(cmd))
                {
                    while (dr.Read())
                    {
                        // All the commands GetModems can choose share this mapping, so each one's
                        // result set must supply these column names.
                        var modem = new Modem()
                        {
                            SerialNumber = Utility.GetSafeString(dr["ModemSerialNumber"]),
                            AssignedAssociatedDevice = Utility.GetSafeString(dr["DeviceSerialNumber"]),
                            CompanyID = Utility.GetSafeInt(dr["CompanyID"]),
                            EncoreId = Utility.GetSafeString(dr["EncoreID"]),
                            PatientID = Utility.GetSafeInt(dr["PatientID"]),
                            ICCID = Utility.GetSafeString(dr["ICCID"]),
                            CompanyName = Utility.GetSafeString(dr["CompanyName"]),
                        };

                        modemList.Add(modem);
                    }
                }
            }
            finally
            {
                // This runs whether reading finished or threw, so the connection is released on
                // failure too.
                DBEncore.Disconnect();
            }

            // A query that matches nothing yields an empty list, not null.
            return modemList;
        }
        #endregion
    }
}
