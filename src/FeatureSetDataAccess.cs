/*
 * Reads and changes a company's enabled features, its feature set and its LPPR status through
 * stored procedures on the DBEncore connection from DALBase. The two list methods turn each result
 * row into a new DALFeature or DALFeatureSet. The company feature set and the LPPR flag come back
 * through output parameters instead of rows. The enable, disable and set methods only execute
 * their procedure. Every method rethrows failures as DataAccessException, and the company-specific
 * ones put the company ID in the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Encore.DAL.Interface;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.Exception;
using System.Data.SqlClient;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Holds no state of its own; each method builds, runs and disposes its own command.
    /// </summary>
    public class FeatureSetDataAccess : DALBase, IFeatureSetDataAccess
    {
        public IList<DALFeature> GetCompanyFeatures(int companyId)
        {
            // A company with no features gets an empty list, never null.
            IList<DALFeature> featureList = new List<DALFeature>();
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("GetCompanyFeatures"))
                {
                    // companyId is sent as SmallInt, so a value outside -32768 to 32767 cannot be
                    // passed, and that failure is rethrown as DataAccessException.
                    cwrap.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    using (IDataReader dr = DBEncore.GetDataReader(cwrap))
                    {
                        // One DALFeature per row, in the order the procedure returns them; only ID
                        // and Tag are filled.
                        while (dr.Read())
                        {
                            DALFeature feature = new DALFeature();
                            feature.ID = Utility.GetSafeInt(dr["FeatureID"]);
                            feature.Tag = Utility.GetSafeString(dr["FeatureTag"]);
                            featureList.Add(feature);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve feature list for company " + companyId.ToString(), e);
            }
            finally
            {
                // Disconnect runs whether the read succeeded or failed.
                DBEncore.Disconnect();
            }

            return featureList;
        }

        public IList<DALFeatureSet> GetFeatureSets()
        {
            // Takes no parameters; every row the procedure returns becomes one entry carrying ID,
            // name and LPPR flag.
            IList<DALFeatureSet> featureSetList = new List<DALFeatureSet>();
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("GetFeatureSets"))
                {
                    using (IDataReader dr = DBEncore.GetDataReader(cwrap))
                    {
                        while (dr.Read())
                        {
                            DALFeatureSet featureSet = new DALFeatureSet();
                            featureSet.ID = Utility.GetSafeInt(dr["FeatureSetID"]);
                            featureSet.Name = Utility.GetSafeString(dr["FeatureSetName"]);
                            featureSet.IsLPPR = Utility.GetSafeBoolean(dr["IsLPPR"]);
                            featureSetList.Add(featureSet);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve feature set list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return featureSetList;   
        }

        /// <summary>
        /// The feature is named by its tag, not its ID. Nothing is returned, so a failure is
        /// visible only as the DataAccessException.
        /// </summary>
        public void EnableCompanyFeature(int companyId, string featureTag)
        {
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("EnableCompanyFeature"))
                {
                    cwrap.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    cwrap.AddInParameter("@FeatureTag", SqlDbType.NVarChar, featureTag);
                    DBEncore.ExecuteNonQuery(cwrap);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert feature for companyid " + companyId.ToString(), e);
            }
        }

        /// <summary>
        /// Same call shape as EnableCompanyFeature, sent to the DisableCompanyFeature procedure.
        /// </summary>
        public void DisableCompanyFeature(int companyId, string featureTag)
        {
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("DisableCompanyFeature"))
                {
                    cwrap.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    cwrap.AddInParameter("@FeatureTag", SqlDbType.NVarChar, featureTag);
                    DBEncore.ExecuteNonQuery(cwrap);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete feature for companyid " + companyId.ToString(), e);
            }
        }

        public void SetCompanyFeatureSet(int companyId, int featureSetId)
        {
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("SetCompanyFeatureSet"))
                {
                    cwrap.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    // featureSetId is also sent as SmallInt, with the same -32768 to 32767 limit
                    // as companyId.
                    cwrap.AddInParameter("@FeatureSetID", SqlDbType.SmallInt, featureSetId);
                    DBEncore.ExecuteNonQuery(cwrap);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not set feature set for companyid " + companyId.ToString(), e);
            }
        }

        public DALFeatureSet GetCompanyFeatureSet(int companyId)
        {
            // Filled from output parameters rather than from a result set; if the procedure leaves
            // them NULL, the GetSafe conversions decide the values returned.
            DALFeatureSet featureSet = new DALFeatureSet();
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("GetCompanyFeatureSet"))
                {
                    cwrap.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    cwrap.AddOutParameter("@FeatureSetID", SqlDbType.SmallInt);
                    // The name output is sized to 50 characters, so a longer name cannot come back
                    // whole.
                    cwrap.AddOutParameter("@FeatureSetName", SqlDbType.NVarChar, 50);
                    cwrap.AddOutParameter("@IsLPPR", SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(cwrap);

                    featureSet.ID = Utility.GetSafeInt(cwrap.GetParameterValue("FeatureSetID"));
                    featureSet.Name = Utility.GetSafeString(cwrap.GetParameterValue("FeatureSetName"));
                    featureSet.IsLPPR = Utility.GetSafeBoolean(cwrap.GetParameterValue("IsLPPR"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not get feature set for companyid " + companyId.ToString(), e);
            }

            return featureSet;
        }

        public bool CompanyIsLPPR(int companyId)
        {
            // Starts false and changes only after the procedure has run and its output has been
            // read.
            bool isLPPR = false; 
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("IsCompanyLPPR"))
                {
                    cwrap.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    // A one-byte bit output, converted to bool through GetSafeBoolean after the
                    // call.
                    cwrap.AddOutParameter("@IsLPPR", SqlDbType.Bit, 1);
                    DBEncore.ExecuteNonQuery(cwrap);

                    isLPPR = Utility.GetSafeBoolean(cwrap.GetParameterValue("@IsLPPR"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not determine LPPR status for companyid " + companyId.ToString(), e);
            }

            return isLPPR;
        }
    }
}
