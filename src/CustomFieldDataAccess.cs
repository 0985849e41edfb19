/*
 * Reads and writes company-defined custom fields: both their definitions and the per-record values
 * stored against patients and offices. Definition changes and value saves run named stored
 * procedures through DBEncore commands, with the list of allowed values sent as a table-valued
 * parameter. Reads instead query a LINQ to SQL context built on the connection and optional
 * transaction held by the instance. Values sit in five numbered columns of one row per record, and
 * each definition's ValueColumn names its column, so reads join the two by that number. Each
 * method that touches the database wraps any failure in a DataAccessException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Encore.DAL.SQLServer.CustomField;
using Encore.DAL.SQLServer.Entity;
using Encore.DataContainers;
using Encore.DataContainers.UserFields;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Zentevik.Obtedex.TherapyDataContainers.Exception;
using System.Collections.Generic;
using System.Linq;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The connection and transaction held here are used only by the LINQ to SQL reads; the
    /// stored-procedure calls go through DBEncore and pass neither of them.
    /// </summary>
    public class CustomFieldDataAccess : DALBase
    {
        private IDbConnection _dbConnection;
        private DbTransaction _dbTransaction;

        /// <summary>
        /// A null argument is replaced by a new SqlConnection built from DBEncore.ConnectionString,
        /// so the reads always have a connection to use.
        /// </summary>
        public CustomFieldDataAccess(IDbConnection dbConnection)
        {
            if (dbConnection != null)
            {
                this._dbConnection = dbConnection;
            }
            else
            {
                this._dbConnection = new SqlConnection(DBEncore.ConnectionString);
            }
        }

        /// <summary>
        /// CreateDataContext copies the current value into each new context, so this must be called
        /// before a read for that read to join the transaction; passing null detaches later reads.
        /// Writes made through DBEncore commands are not affected.
        /// </summary>
        public void SetTransaction(DbTransaction dbTransaction)
        {
            this._dbTransaction = dbTransaction;
        }

        /// <summary>
        /// Callers own the returned context and dispose it in a using block, which is why the
        /// dispose warning is suppressed here.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private CustomFieldDataContext CreateDataContext()
        {
            return new CustomFieldDataContext(_dbConnection) { Transaction = _dbTransaction };
        }

        public void DeleteUserFieldDefinition(int coID, string key)
        {
            try
            {
                // The int id is narrowed to the SmallInt the procedure takes; without overflow
                // checking only the low 16 bits survive, so 40000 becomes -25536.
                var companyID = (short)coID;
                using (ISqlCommandWrapper encorecommand = DBEncore.CreateCommand("DeleteFieldDefinition"))
                {
                    encorecommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    encorecommand.AddInParameter("@Key", SqlDbType.NVarChar, key);
                    DBEncore.ExecuteNonQuery(encorecommand);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete field definition", e);
            }
        }

        public void AddUserFieldDefinition(int coID, UserFieldDefinition ufd)
        {
            try
            {
                // Row set for the dbo.udtGenExpression table type, one row per allowed value; with
                // a null or empty ListOfValues the table has no rows, and that empty set is still
                // passed.
                using (var parameters = new DataTable("udtGenExpression"))
                {
                    //building data schema for udtGenExpression
                    parameters.Columns.Add("Expression", typeof(String));
                    var companyID = (short)coID;
                    if (ufd.ListOfValues != null && ufd.ListOfValues.Count > 0)
                    {
                        foreach (object o in ufd.ListOfValues)
                        {
                            var dr = parameters.NewRow();
                            dr["Expression"] = o;
                            parameters.Rows.Add(dr);
                        }
                    }
                    using (ISqlCommandWrapper encorecommand = DBEncore.CreateCommand("InsertFieldDefinition"))
                    {
                        encorecommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                        encorecommand.AddInParameter("@DefaultValue", SqlDbType.NVarChar, ufd.DefaultValue);
                        encorecommand.AddInParameter("@Label", SqlDbType.NVarChar, ufd.Label);
                        encorecommand.AddInParameter("@MaximumLength", SqlDbType.Int, ufd.MaximumLength);
                        encorecommand.AddInParameter("@MinimumLength", SqlDbType.Int, ufd.MinimumLength);
                        // ParentEntity is sent as the namespace id, and GetUserFieldDefinitions
                        // filters on the same enum value, so a definition added for Patient is
                        // read back under Patient.
                        encorecommand.AddInParameter("@FieldNameSpaceID", SqlDbType.Int, (int)ufd.ParentEntity);
                        encorecommand.AddInParameter("@RequiredValue", SqlDbType.Bit, ufd.IsRequired);
                        encorecommand.AddInParameter("@AvailableVals", "dbo.udtGenExpression", parameters);
                        DBEncore.ExecuteNonQuery(encorecommand);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including a null ufd hitting ufd.ListOfValues, surfaces as a
                // DataAccessException with the original exception inside it.
                throw new DataAccessException("Could not insert field definition", e);
            }
        }

        /// <summary>
        /// The definition is identified only by ufdKey; no company or parent entity is sent, so
        /// neither can be changed through this method.
        /// </summary>
        public void UpdateUserFieldDefinition(string ufdKey, UserFieldDefinition ufd)
        {
            try
            {
                using (var parameters = new DataTable("udtGenExpression"))
                {
                    //building data schema for udtGenExpression
                    parameters.Columns.Add("Expression", typeof(String));
                    if (ufd.ListOfValues != null && ufd.ListOfValues.Count > 0)
                    {
                        foreach (object o in ufd.ListOfValues)
                        {
                            var dr = parameters.NewRow();
                            dr["Expression"] = o;
                            parameters.Rows.Add(dr);
                        }
                    }
                    using (ISqlCommandWrapper encorecommand = DBEncore.CreateCommand("UpdateFieldDefinition"))
                    {
                        encorecommand.AddInParameter("@Key", SqlDbType.NVarChar, ufdKey);
                        encorecommand.AddInParameter("@DefaultValue", SqlDbType.NVarChar, ufd.DefaultValue);
                        encorecommand.AddInParameter("@Label", SqlDbType.NVarChar, ufd.Label);
                        encorecommand.AddInParameter("@MaximumLength", SqlDbType.Int, ufd.MaximumLength);
                        encorecommand.AddInParameter("@MinimumLength", SqlDbType.Int, ufd.MinimumLength);
                        encorecommand.AddInParameter("@RequiredValue", SqlDbType.Bit, ufd.IsRequired);
                        encorecommand.AddInParameter("@AvailableVals", "dbo.udtGenExpression", parameters);
                        DBEncore.ExecuteNonQuery(encorecommand);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not update field definition", e);
            }
        }

        /// <summary>
        /// Returns the company's field definitions for one kind of record, keyed like
        /// GetUserDefinedFieldValues: by the upper-cased definition key.
        /// </summary>
        public IDictionary<string, UserFieldDefinition> GetUserFieldDefinitions(int companyID, UserFieldDefinitionEntity entity)
        {
            var definitions = new Dictionary<string, UserFieldDefinition>();
            try
            {
                using (var db = CreateDataContext())
                {
                    var coID = (short)companyID;
                    // Ordered by ValueColumn, so definitions are processed in column order,
                    // although the returned Dictionary does not promise to keep that order when
                    // enumerated.
                    var fieldDefinitions = (from d in db.FieldDefinitions
                                            where d.CompanyID == coID && d.FieldNameSpaceID == (short)entity
                                            orderby d.ValueColumn
                                            select d).ToList();
                    foreach (var d in fieldDefinitions)
                    {
                        // ListOfValues is loaded through the FieldAvailableValues association for
                        // each definition; ToList builds it at once, while the context is still
                        // open inside the using block.
                        var ufd = new UserFieldDefinition
                        {
                            Key = d.Key.ToString().ToUpper(),
                            Label = d.Label,
                            DefaultValue = d.DefaultValue,
                            MaximumLength = d.MaximumLength,
                            MinimumLength = d.MinimumLength,
                            IsRequired = d.RequiredValue,
                            ParentEntity = entity,
                            ListOfValues = d.FieldAvailableValues.Select(v => v.Value).ToList()
                        };
                        // Add throws on a duplicate key, and the catch turns that into a
                        // DataAccessException, so two definitions whose keys differ only by case
                        // make the whole call fail.
                        definitions.Add(ufd.Key, ufd);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve the user defined field definitions", e);
            }
            return definitions;
        }

        public IDictionary<string, object> GetUserDefinedFieldValues(UserFieldDefinitionEntity entity, int entityID, string userName)
        {
            var guidPairs = new Dictionary<string, object>();
            try
            {
                using (var db = CreateDataContext())
                {
                    short? companyID = null;
                    // The company comes from the user name rather than from a parameter; the
                    // procedure fills companyID through the ref argument.
                    db.GetCompanyIDByUsername(userName, ref companyID);
                    //fetch the user fieldDefinition names.
                    var fieldDefinitions =
                        from d in db.FieldDefinitions
                        where d.CompanyID.Equals(companyID) && d.FieldNameSpaceID.Equals((short)entity)
                        select new
                        {
                            // The definitions query is unordered and deferred; it runs only when
                            // one of the two loops below enumerates it, and exactly one of them
                            // does.
                            keyGuid = d.Key.ToString().ToUpper(),
                            columnNumber = d.ValueColumn
                        };

                    //now fetch the value.
                    IEnumerable<ICustomFieldValue> fieldValues = null;
                    if (entity == UserFieldDefinitionEntity.Patient)
                    {
                        // Casting each row to ICustomFieldValue lets patient rows and office rows
                        // share the column-mapping code below.
                        fieldValues = (from p in db.PatientCustomFields where p.PatientID.Equals(entityID) && p.CompanyID.Equals(companyID) select p).Select(p => p as ICustomFieldValue);
                    }
                    else if (entity == UserFieldDefinitionEntity.Office)
                    {
                        fieldValues = (from o in db.OfficeCustomFields where o.OfficeID.Equals(entityID) && o.CompanyID.Equals(companyID) select o).Select(o => o as ICustomFieldValue);
                    }
                    else
                    {
                        // Any other entity stops here, and the catch below rewraps this
                        // UdfException as a DataAccessException.
                        throw new UdfException("Custom Field Enitiy not supported");
                    }

                    // When no value row exists for the record, every definition is still returned
                    // with a null value, so callers always see the full set of keys.
                    if (fieldValues.FirstOrDefault() == null)
                    {
                        foreach (var res in fieldDefinitions)
                        {
                            guidPairs.Add(res.keyGuid, null);
                        }
                        return guidPairs;
                    }

                    // The value query runs a second time here, and only its first row is used.
                    var fieldValue = fieldValues.First();

                    foreach (var res in fieldDefinitions)
                    {
                        // ValueColumn picks the numbered column that holds the value; a definition
                        // with ValueColumn 3 gets FIELD3. A number outside 1 to 5 matches no case,
                        // so that definition is left out of the result, unlike on the no-row path
                        // above where it is included.
                        switch (res.columnNumber)
                        {
                            case 1:
                                guidPairs.Add(res.keyGuid, fieldValue.FIELD1); break;
                            case 2:
                                guidPairs.Add(res.keyGuid, fieldValue.FIELD2); break;
                            case 3:
                                guidPairs.Add(res.keyGuid, fieldValue.FIELD3); break;
                            case 4:
                                guidPairs.Add(res.keyGuid, fieldValue.FIELD4); break;
                            case 5:
                                guidPairs.Add(res.keyGuid, fieldValue.FIELD5); break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve the user defined field's", e);
            }
            return guidPairs;
        }

        /// <summary>
        /// Maps the entity to the table name the procedure expects; any entity other than Patient
        /// or Office leaves the name null, and null is what gets sent.
        /// </summary>
        public void SetUserDefinedFieldValues(string userName, UserFieldDefinitionEntity entity, int entityID, IDictionary<string, object> keyguidValuePairs)
        {
            try
            {
                string fieldNameSpace = null;
                if (entity == UserFieldDefinitionEntity.Patient)
                    fieldNameSpace = "PatientCustomFields";
                else if (entity == UserFieldDefinitionEntity.Office)
                    fieldNameSpace = "OfficeCustomFields";

                using (ISqlCommandWrapper encorecommand = DBEncore.CreateCommand("SaveFieldValue"))
                {
                    encorecommand.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    encorecommand.AddInParameter("@FieldNameSpace", SqlDbType.NVarChar, fieldNameSpace);
                    encorecommand.AddInParameter("@EntityID", SqlDbType.Int, entityID);
                    EntityDataAccess.AddUDFParamToCommand(encorecommand, keyguidValuePairs);
                    DBEncore.ExecuteNonQuery(encorecommand);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not update the user defined field's value", e);
            }
        }
    }
}
