/*
 * Reads and writes grid configuration for the signed-in user's company through stored procedures
 * on DBEncore, wrapping failures in DataAccessException. LoadGridSettings joins XML fragments from
 * two procedures under root elements and hands them to the static GridColumnSettings.Load and
 * GridSettings.Load, so the result lives in those classes rather than being returned. Saved grid
 * views are kept as serialized GridView XML: ModifyGridView writes one through a one-row
 * udtGridView table parameter and reads back its ViewID, and GetGridView deserializes it again.
 * Methods scoped to a user or company cast Thread.CurrentPrincipal.Identity to EncoreIdentity, so
 * that principal must be set on the calling thread first.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using Encore.DAL.Interface.Settings;
using Encore.DataContainers;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Encore.DataContainers.UserFields;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using System.Xml.Serialization;
using System.Xml;

namespace Encore.DAL.SQLServer.Settings
{
    /// <summary>
    /// Provides access to settings information.
    /// </summary>
    public class SettingsDataAccess : DALBase, ISettingsDataAccess
    {
        #region ISettingsDataAccess Members

        
        /// <summary>
        /// Gets the supported NLMGrids.
        /// </summary>
        /// <returns></returns>
        public IList<NLMSupportedGrids> GetSupportedGrids()
        {
            // Enum.GetValues yields every declared member of NLMSupportedGrids, sorted by
            // underlying value, and a new list is built on each call, so callers may change the
            // returned list without affecting later calls.
            List<NLMSupportedGrids> supportedGrids = 
                ((NLMSupportedGrids[])(Enum.GetValues(typeof(NLMSupportedGrids)))).Cast<NLMSupportedGrids>().ToList();

            return supportedGrids;
        } // end GetSupportedGrids()

        /// <summary>
        /// Loads grid column settings.
        /// </summary>
        /// <returns></returns>
        public bool LoadGridSettings()
        {
            // The two loads run in order. If the column settings fail, the method stops before the
            // grid settings are read. If the grid settings fail, the column settings have already
            // been loaded. Only SystemException and its subclasses are caught here; other
            // exception types pass through unwrapped.
            try
            {   //try to get grid column settings
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetGridColumnSettings"))
                {
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        // Each row's first column holds an XML fragment, and the fragments are
                        // joined under one root so the loader gets a single well-formed document.
                        // For example, rows "<A/>" and "<B/>" give
                        // "<GridColumnSettingsConfig><A/><B/></GridColumnSettingsConfig>". With no
                        // rows, only the empty root element is passed.
                        StringBuilder configXml = new StringBuilder("<GridColumnSettingsConfig>");

                        while (dr.Read())
                        {
                            configXml.Append(Utility.GetSafeString(dr[0]));
                        }
                        configXml.Append("</GridColumnSettingsConfig>");

                        // Load is static, so the parsed column settings are kept in shared state
                        // of GridColumnSettings instead of being returned to the caller.
                        Encore.DataContainers.Settings.GridColumnSettings.Load(configXml.ToString());
                    }
                }
            }
            catch (SystemException ex)
            {
                throw new DataAccessException("Unable to retrieve information for grid column settings.", ex);
            } // try catch

            
            try
            {   //try to get grid settings
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetGridSettings"))
                {
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        // Built the same way as the column settings above: the first column of
                        // each row is appended inside a single GridSettingsConfig root.
                        StringBuilder configXml = new StringBuilder("<GridSettingsConfig>");

                        while (dr.Read())
                        {
                            configXml.Append(Utility.GetSafeString(dr[0]));
                        }
                        configXml.Append("</GridSettingsConfig>");

                        Encore.DataContainers.Settings.GridSettings.Load(configXml.ToString());
                    } // using dr
                } // using cmd
            }
            catch (SystemException ex)
            {
                throw new DataAccessException("Unable to retrieve information for grid settings.", ex);
            } // try catch

            // Returns true whenever both loads finish. Any failure throws a DataAccessException
            // instead, so false is never returned.
            return true;
        } // end LoadGridSettings()

        /// <summary>
        /// Get list of grid views for the current user and company.
        /// </summary>
        /// <param name="GridName"></param>
        /// <returns>Dictionary of views to use for the grid.</returns>
        public IDictionary<int, string> GetGridViewList(string GridName)
        {
            // Starts from the zero value and ORs in every member of GridViewType, giving a mask
            // that selects all view types, Default included. For example, members valued 1, 2 and
            // 4 would give a mask of 7.
            GridViewType allTypes = default(GridViewType);
            ((GridViewType[])(Enum.GetValues(typeof(GridViewType)))).Cast<GridViewType>().ToList().ForEach(x=>allTypes |= x);
            return GetGridViewList(GridName, allTypes);
        } // end GetGridViewList(GridName)

  
        /// <summary>
        /// Get list of grid views for the current user and company and type.
        /// </summary>
        /// <param name="GridName"></param>
        /// <param name="ViewType"></param>
        /// <returns>Dictionary of views to use for the grid.</returns>
        public IDictionary<int, string> GetGridViewList(string GridName, GridViewType ViewType)
        {
            try
            {
                Dictionary<int, string> gridViewDictionary = new Dictionary<int, string>();

                //Get the list of default view, this will not be in the database
                if ((ViewType & GridViewType.Default) == GridViewType.Default)
                {
                    // Key 0 holds the built-in default view, named by GridView rather than read
                    // from the database. If Default has the value zero, the flag test above is
                    // true for every ViewType.
                    gridViewDictionary.Add(0, GridView.GetDefaultGridViewName(GridName));
                }

                //Get the rest from the database
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetGridViewList"))
                {
                    // The cast throws InvalidCastException when the identity is not an
                    // EncoreIdentity. The catch below turns that into a DataAccessException.
                    EncoreIdentity currentIdentity = ((EncoreIdentity)(Thread.CurrentPrincipal.Identity));

                    cmd.AddInParameter("@GridName", SqlDbType.NVarChar, GridName);
                    // The whole flag mask goes to the procedure as an int. Owner and company scope
                    // the list to the current user's views within the current company.
                    cmd.AddInParameter("@ViewType", SqlDbType.Int, (int)ViewType);
                    cmd.AddInParameter("@ViewOwner", SqlDbType.Int, currentIdentity.UserId);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, currentIdentity.CompanyId);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        // Ordinals are looked up once before the loop so that each row is read by
                        // position rather than by a name lookup.
                        int viewIDOrdinal = dr.GetOrdinal("ViewID");
                        int viewNameOrdinal = dr.GetOrdinal("ViewName");

                        while (dr.Read())
                        {
                            // ViewIDs must be unique and must not be 0 when the default entry is
                            // present. Dictionary.Add throws ArgumentException on a repeated key,
                            // and that exception is wrapped by the catch below.
                            gridViewDictionary.Add(Utility.GetSafeInt(dr[viewIDOrdinal]), Utility.GetSafeString(dr[viewNameOrdinal]));
                        }
                    } // using dr
                } // using cmd

                return gridViewDictionary;
            }
            catch (SystemException ex)
            {
                throw new DataAccessException(string.Format("Unable to retrieve list of available GridViews for: {0}.", GridName), ex);
            } // try catch
        } // end GetGridViewList(GridName, ViewType)

        /// <summary>
        /// Get company default GridView.
        /// </summary>
        /// <param name="nlmSupportedGrid">grid being queried</param>
        /// <returns>gridViewID of company default</returns>
        /// <remarks>this operation is dependant on table dbo.NLMSupportedGrid</remarks>
        public int GetCompanyGridViewDefault(NLMSupportedGrids nlmSupportedGrid)
        {
            try
            {
                // Declared outside the using block so the value read from the output parameter can
                // be returned after the command is disposed.
                int gridViewID = 0;
                EncoreIdentity currentIdentity = ((EncoreIdentity)(Thread.CurrentPrincipal.Identity));
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyGridViewDefault"))
                {
                    // The company comes from the current principal, not from the caller, so each
                    // company keeps its own default view per grid.
                    cmd.AddInParameter("@companyID", SqlDbType.Int, currentIdentity.CompanyId);
                    cmd.AddInParameter("@gridID", SqlDbType.Int, nlmSupportedGrid);
                    cmd.AddOutParameter("@viewID", SqlDbType.Int);
                    DBEncore.ExecuteNonQuery(cmd);
                    // Output parameter values are only available after ExecuteNonQuery has run the
                    // procedure.
                    gridViewID = Utility.GetSafeInt(cmd.GetParameterValue("viewID"));
                } // using
                return gridViewID;
            }
            catch (SystemException ex)
            {
                throw new DataAccessException(string.Format("Unable to get the default company GridView for: {0}.", nlmSupportedGrid.ToString()), ex);
            } // try catch
        } // end GetCompanyGridViewDefault(NLMSupportedGrids)

        /// <summary>
        /// Set company default GridView.
        /// </summary>
        /// <param name="nlmSupportedGrid">grid being updated</param>
        /// <param name="viewID">target gridViewID</param>
        /// <remarks>this operation is dependant on table dbo.NLMSupportedGrid</remarks>
        public void SetCompanyGridViewDefault(NLMSupportedGrids nlmSupportedGrid, int viewID)
        {
            try
            {
                EncoreIdentity currentIdentity = ((EncoreIdentity)(Thread.CurrentPrincipal.Identity));
                // Writes the view ID given by the caller as the current company's default for this
                // grid. The value is not checked before it is sent.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("SetCompanyGridViewDefault"))
                {
                    cmd.AddInParameter("@companyID", SqlDbType.Int, currentIdentity.CompanyId);
                    cmd.AddInParameter("@gridID", SqlDbType.Int, (int)nlmSupportedGrid);
                    cmd.AddInParameter("@viewID", SqlDbType.Int, viewID);
                    DBEncore.ExecuteNonQuery(cmd);
                } // using
                return;
            }
            catch (SystemException ex)
            {
                throw new DataAccessException(string.Format("Unable to set the default company GridView for: {0}.", nlmSupportedGrid.ToString()), ex);
            } // try catch
        } // end SetCompanyGridViewDefault(NLMSupportedGrids, int)

        /// <summary>
        /// Get GridView from the database.
        /// </summary>
        /// <param name="gridViewID"></param>
        /// <returns></returns>
        public GridView GetGridView(int gridViewID)
        {
            //Store the current GridView
            try
            {
                // Only the first row returned is used. Any further rows are ignored.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetGridView"))
                {
                    cmd.AddInParameter("@ViewID", SqlDbType.Int, gridViewID);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        if (dr.Read())
                        {
                            // ViewData holds the XML that ModifyGridView produces with
                            // XmlSerializer for GridView.
                            string XMLString = Utility.GetSafeString(dr["ViewData"]);

                            //serialize object data to GridView
                            XmlSerializer serializer = new XmlSerializer(typeof(GridView));
                            GridView view;
                            using (StringReader XML = new StringReader(XMLString))
                            {
                                view = (GridView)serializer.Deserialize(XML);
                            }
                            // ID and owner are taken from their own columns and replace whatever
                            // values the deserialized XML carried, so the columns decide these two
                            // values.
                            view.GridViewID = Utility.GetSafeInt(dr["ViewID"]);
                            view.GridViewOwner = Utility.GetSafeInt(dr["ViewOwner"]);
                            return view;
                        }
                        else
                        {
                            // Returns null when no row matches gridViewID, so callers must check
                            // for null before using the result.
                            return null;
                        }
                    }  
                } // using cmd
            }
            catch (SystemException ex)
            {
                throw new DataAccessException("Unable to retrieve GridView data.", ex);
            } // try catch
        } // end GetGridView(int)

        /// <summary>
        /// Set GridView in the database.
        /// </summary>
        /// <param name="gridView"></param>
        /// <returns>Returns the ID of the GridView that was set.</returns>
        public int ModifyGridView(GridView gridView)
        {
            try
            {
                // Builds a one-row DataTable that is sent as the udtGridView table-valued
                // parameter. Its columns need to line up in order and type with that table type.
                using (DataTable dtGridView = new DataTable("udtGridView"))
                {
                    //Configure DataTable
                    dtGridView.Columns.Add( new DataColumn("ViewID", typeof(System.Data.SqlTypes.SqlInt32)) );
                    dtGridView.Columns.Add(new DataColumn("ViewName", typeof(System.Data.SqlTypes.SqlString)));
                    dtGridView.Columns.Add(new DataColumn("ViewOwner", typeof(System.Data.SqlTypes.SqlInt32)));
                    dtGridView.Columns.Add(new DataColumn("CompanyID", typeof(System.Data.SqlTypes.SqlInt32)));
                    dtGridView.Columns.Add(new DataColumn("ViewData", typeof(System.Data.SqlTypes.SqlXml)));
                    dtGridView.Columns.Add(new DataColumn("ViewType", typeof(System.Data.SqlTypes.SqlInt32)));
                    dtGridView.Columns.Add(new DataColumn("GridSettingsID", typeof(System.Data.SqlTypes.SqlInt32)));
                    dtGridView.Columns.Add(new DataColumn("ViewIdentity", typeof(System.Data.SqlTypes.SqlGuid)));

                    //create GridView to insert into the database
                    DataRow newView = dtGridView.NewRow();
                    // The ViewID is sent as the caller holds it. The ViewID the procedure returns
                    // is written back to gridView afterwards.
                    newView["ViewID"] = gridView.GridViewID;
                    newView["ViewName"] = gridView.GridViewName;

                    EncoreIdentity currentIdentity = ((EncoreIdentity)(Thread.CurrentPrincipal.Identity));

                    //set the ViewOwner
                    if (gridView.GridViewType == GridViewType.System)
                    {
                        // System views are always owned by the current user, whatever
                        // GridViewOwner says. For other views, an owner of -1 means no owner and
                        // is stored as NULL.
                        newView["ViewOwner"] = currentIdentity.UserId;
                    }
                    else if (gridView.GridViewOwner != -1)
                    {
                        newView["ViewOwner"] = gridView.GridViewOwner;
                    }
                    else
                    {
                        newView["ViewOwner"] = DBNull.Value;
                    }

                    // The company always comes from the current principal, so a view is saved
                    // under the signed-in user's company.
                    newView["CompanyID"] = currentIdentity.CompanyId;

                    //serialize object data to GridView
                    XmlSerializer serializer = new XmlSerializer(gridView.GetType());
                    // The whole GridView is serialized, including its ID and owner. GetGridView
                    // later replaces those two values with the table columns.
                    StringBuilder XML = new StringBuilder();
                    using (StringWriter XMLstring = new StringWriter(XML))
                    {
                        serializer.Serialize(XMLstring, gridView);

                        XmlReader XmlReader = null;

                        using (StringReader XmlStringReader = new StringReader(XML.ToString()))
                        {
                            // The serialized text is read again through an XmlReader because
                            // SqlXml is built from a reader or a stream, not from a string.
                            XmlReader = System.Xml.XmlReader.Create(XmlStringReader);
                            newView["ViewData"] = new System.Data.SqlTypes.SqlXml(XmlReader);
                            newView["ViewType"] = (int)gridView.GridViewType;

                            //Settings properties
                            newView["GridSettingsID"] = gridView.Settings.GridSettingsID;

                            // A new GUID is generated on every call, for updates as well as
                            // inserts.
                            newView["ViewIdentity"] = Guid.NewGuid();

                            dtGridView.Rows.Add(newView);

                            using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateGridView"))
                            {
                                // The whole table is passed as one structured parameter typed as
                                // udtGridView.
                                cmd.AddInParameter("@GridView", "udtGridView", dtGridView);

                                using (IDataReader dr = DBEncore.GetDataReader(cmd))
                                {
                                    // The procedure must return a row containing ViewID. An empty
                                    // result is treated as a failed save.
                                    if (dr.Read())
                                    {
                                        gridView.GridViewID = Utility.GetSafeInt(dr["ViewID"]);
                                    }
                                    else
                                    {
                                        // This exception is caught by the outer catch and wrapped
                                        // again in a DataAccessException with the same message.
                                        throw new DataAccessException(string.Format("Could not insert/update GridView {0}.", gridView.GridViewName));
                                    } // end if
                                } // using dr
                            } // using cmd

                        } // using XmlStringReader

                    } // using XMLstring

                } // using dtGridView
            }
            catch (System.Exception e)
            {
               throw new DataAccessException(string.Format("Could not insert/update GridView {0}.", gridView.GridViewName), e);
            }
            finally
            {
                // Disconnect runs after both success and failure, once the reader and command have
                // been disposed.
                DBEncore.Disconnect();
            }
            // Returns the ID taken from the procedure's result, which is also stored on the passed
            // gridView.
            return gridView.GridViewID;
        } // end ModifyGridView(GridView)

        /// <summary>
        /// Delete GridView from the database.
        /// </summary>
        /// <param name="gridViewID"></param>
        /// <returns></returns>
        public bool DeleteGridView(int gridViewID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteGridView"))
                {
                    // The concatenation gives the parameter name "@ViewID".
                    cmd.AddInParameter("@" + "ViewID", SqlDbType.Int, gridViewID);
                    DBEncore.ExecuteNonQuery(cmd);
                } // using cmd
                // Returns true once the command runs without throwing. Failures throw, so false is
                // never returned.
                return true;
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete GridView.", e);
            } // end try catch
        } // end DeleteGridView(int)

        /// <summary>
        /// Gets a grid's GridSettings.
        /// </summary>
        /// <param name="GridName">Name of the grid.</param>
        /// <returns>GridSettings of the named grid.</returns>
        public GridSettings GetGridSettings(string GridName)
        {
            // Delegates to the static GridSettings factory; no database call is made here. The
            // factory presumably draws on settings that LoadGridSettings loaded.
            return GridSettings.Factory(GridName);
        } // end GetGridSettings(string)

        /// <summary>
        /// Gets a grid's default GridView.
        /// </summary>
        /// <param name="GridName">Name of the grid.</param>
        /// <returns>The grid's default GridView.</returns>
        public GridView GetDefaultGridView(string GridName)
        {
            // Delegates to GridView's static default-view lookup; no database call is made here.
            return GridView.GetDefaultGridView(GridName);
        } // end GetDefaultGridView(string)

        /// <summary>
        /// Gets a list of available user defined fields.
        /// </summary>
        /// <returns></returns>
        public IList<UserDefinedFieldsInfo> GetUserDefindedFieldsForGridSettings()
        {
            // Created before the try so that a company with no field definitions gets an empty
            // list rather than null.
            IList<UserDefinedFieldsInfo> expressionGridFieldsInfo = new List<UserDefinedFieldsInfo>();

            try
            {
                using (ISqlCommandWrapper sqlCmd = DBEncore.CreateCommand("GetFieldDefinitionsByCompany"))
                {
                    EncoreIdentity currentIdentity = ((EncoreIdentity)(Thread.CurrentPrincipal.Identity));
                    sqlCmd.AddInParameter("@CompanyID", SqlDbType.Int, currentIdentity.CompanyId);


                    using (IDataReader dr = DBEncore.GetDataReader(sqlCmd))
                    {
                        while (dr.Read())
                        {
                            UserDefinedFieldsInfo expressionGridFieldData = new UserDefinedFieldsInfo();
                            // FieldNamespaceID is cast straight to the enum. A value that matches
                            // no case hits the default branch, which leaves Field at whatever
                            // value the new container starts with.
                            UserFieldDefinitionEntity UDFType = (UserFieldDefinitionEntity)Utility.GetSafeInt(dr["FieldNamespaceID"]);
                            switch (UDFType)
                            {
                                case UserFieldDefinitionEntity.Patient:
                                    {
                                        expressionGridFieldData.Field = "PatientUDF";
                                        break;
                                    }
                                case UserFieldDefinitionEntity.Office:
                                    {
                                        expressionGridFieldData.Field = "OfficeUDF";
                                        break;
                                    }
                                case UserFieldDefinitionEntity.Insurance:
                                    {
                                        expressionGridFieldData.Field = "Ins";
                                        break;
                                    }
                                case UserFieldDefinitionEntity.Sleeplab:
                                    {
                                        expressionGridFieldData.Field = "SleepLab";
                                        break;
                                    }
                                case UserFieldDefinitionEntity.Physician:
                                    {
                                        expressionGridFieldData.Field = "Phys";
                                        break;
                                    }
                                case UserFieldDefinitionEntity.Clinician:
                                    {
                                        expressionGridFieldData.Field = "Clinician";
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                            // The label is shown as stored. No check for duplicate labels is made
                            // here.
                            expressionGridFieldData.Label = Utility.GetSafeString(dr["Label"]);
                            int valueColumn = Utility.GetSafeInt(dr["ValueColumn"]);
                            // The prefix chosen above is joined with the column number. For
                            // example, a Patient field with ValueColumn 3 becomes "PatientUDF3",
                            // and an Insurance field with ValueColumn 12 becomes "Ins12".
                            expressionGridFieldData.Field += valueColumn.ToString();
                            // The Key column supplies the field's GUID, which is kept as UniqueID
                            // alongside the built field name.
                            expressionGridFieldData.UniqueID = Utility.GetSafeGuid(dr["Key"]);
                            expressionGridFieldsInfo.Add(expressionGridFieldData);
                        } // end while
                    } // using dr
                } // using sqlCmd
            }
            catch (System.Exception e)
            {
               throw new DataAccessException("Error retrieving user defined fields info.", e);
            }

            // Reached only when every row was read. Any failure throws a DataAccessException
            // before this point, so a partial list is never returned.
            return expressionGridFieldsInfo;
        } // GetUserDefindedFieldsForGridSettings()

        #endregion
    } // end SettingsDataAccess
} // end Encore.DAL.SQLServer.Settings
