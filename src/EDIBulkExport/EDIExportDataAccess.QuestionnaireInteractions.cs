/*
 * Loads questionnaire interactions for bulk export and groups them by patient ID. Each method runs
 * a SQL query that flattens a questionnaire type's answer rows into one row per interaction, with
 * one column per question. It then maps each row onto a typed data object and appends it to that
 * patient's list in the result dictionary. The company-wide methods filter by a company ID passed
 * in as an argument. The patient-list overloads filter by the instance's CompanyID and join
 * against a table-valued parameter of patient IDs. Any failure is wrapped in a
 * DataAccessException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.SqlServer.Contract;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.DataContainers;
using Encore.Utilities;
using Encore.Exception;
using Encore.DAL.Interface.EPBulkExport;
using Encore.DAL.Serialization;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region FOSQ

        /// <summary>
        /// Returns every questionnaire interaction with type ID 3 in the given company, keyed by
        /// patient ID; each list keeps the order the query returns, which is by InteractionGUID
        /// within a patient.
        /// </summary>
        public IDictionary<int, IList<FOSQDT>> GetExpressFosqInteractions(int companyID)
        {
            // If the query finds no rows, the caller gets this dictionary back empty rather than
            // null.
            IDictionary<int, IList<FOSQDT>> toReturn = new Dictionary<int, IList<FOSQDT>>();
            try
            {
                // The inner SELECT yields one row per answer, and PIVOT groups those rows by the
                // remaining columns so each interaction becomes one row with columns Q1..Q30. For
                // example, answers (question 1, 3) and (question 2, 4) become Q1=3, Q2=4 and
                // Q3..Q30 NULL. SUM only matters when one question has several different answers:
                // answers 2 and 3 give 5, while two identical answers of 2 collapse under DISTINCT
                // and give 2. Question numbers outside 1..30 are dropped, and interactions with no
                // QuestionnaireTest rows are excluded by the inner join.
                var stProc = @"SELECT  PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid,
                                    [1] AS Q1,
                                    [2] AS Q2,
                                    [3] AS Q3,
                                    [4] AS Q4,
                                    [5] AS Q5,
                                    [6] AS Q6,
                                    [7] AS Q7,
                                    [8] AS Q8,
                                    [9] AS Q9,
                                    [10] AS Q10,
                                    [11] AS Q11,
                                    [12] AS Q12,
                                    [13] AS Q13,
                                    [14] AS Q14,
                                    [15] AS Q15,
                                    [16] AS Q16,
                                    [17] AS Q17,
                                    [18] AS Q18,
                                    [19] AS Q19,
                                    [20] AS Q20,
                                    [21] AS Q21,
                                    [22] AS Q22,
                                    [23] AS Q23,
                                    [24] AS Q24,
                                    [25] AS Q25,
                                    [26] AS Q26,
                                    [27] AS Q27,
                                    [28] AS Q28,
                                    [29] AS Q29,
                                    [30] AS Q30
                              FROM (SELECT DISTINCT dbo.Interaction.PatientID,
                                            dbo.Interaction.InteractionGUID,
                                            dbo.Interaction.InteractionTypeID,
                                            dbo.Interaction.InteractionTime,
                                            dbo.Interaction.LastUpdateTime,
                                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                            dbo.QuestionnaireTest.QuestionNum,
                                            dbo.QuestionnaireTest.Answer
                                     FROM   dbo.QuestionnaireTest WITH (NOLOCK)
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                        ON QuestionnaireTest.InteractionID = Interaction.InteractionID
                                                        AND Interaction.CompanyID = @CompanyID
                                                        AND Interaction.InteractionTypeID = 3
  	                                          ) MasterData PIVOT ( SUM(Answer) FOR QuestionNum IN ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12], [13], [14], [15], [16], [17], [18], [19], [20], [21], [22], [23], [24], [25], [26], [27], [28], [29], [30]) ) AS PivotData
                            ORDER BY PatientID, InteractionGUID";

                // The SQL is sent as plain text with parameters, so the company ID is never
                // spliced into the query string.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, stProc))
                {
                    // The method argument, not the instance's CompanyID, scopes this query.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The query has one SELECT, so only the first table of the DataSet is read
                    // below.
                    using (DataSet ds = DBEncore.GetDataSet(command))
                    {
                        // Each row is one whole interaction, because the pivot has already merged
                        // its answers.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            var interaction = new FOSQDT();
                            // The patient ID serves only as the dictionary key and is not stored
                            // on the interaction object.
                            var patID = Utility.GetSafeInt(dr["PatientID"]);
                            // The query filter fixes the type ID, so every row here carries the
                            // same value cast to the enum.
                            interaction.InteractionType2 = (InteractionTypes)(Utility.GetSafeInt(dr["InteractionTypeID"]));
                            interaction.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                            interaction.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                            // This comes from the correlated subquery that looks up the creator's
                            // Person row, so it is NULL when Interaction.CreatedBy matches no
                            // Person.
                            interaction.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                            // The interaction's GUID column is stored as a string entity ID.
                            interaction.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                            // The whole row goes to the helper, and the query names its question
                            // columns Q1..Q30.
                            interaction.Questions = PopulateFosqQuestions(dr);

                            IList<FOSQDT> lstFOSQ;
                            // This groups interactions per patient. The first row for a patient
                            // creates the list and later rows append to it, so a patient whose
                            // rows are split across the result still ends up with one list.
                            bool exist = toReturn.TryGetValue(patID, out lstFOSQ);

                            if (exist)
                            {
                                // Yes, required patient ID exists.
                                toReturn[patID].Add(interaction);

                            }
                            else
                            {
                                // No, required patient ID doesn't exist.
                                lstFOSQ = new List<FOSQDT>();
                                lstFOSQ.Add(interaction);
                                // The list is created holding its first interaction, so no patient
                                // key ever maps to an empty list.
                                toReturn.Add(new KeyValuePair<int, IList<FOSQDT>>(patID, lstFOSQ));
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including one while mapping rows, discards the partial dictionary
                // and is rethrown with the company ID in the message and the original exception as
                // inner exception.
                throw new DataAccessException("Unable to retrieve fosq interactions for all patients in company :" + companyID, e);
            }
            // This is reached only when the query and all mapping succeed.
            return toReturn;
        }

        /// <summary>
        /// Returns the same shape as the company-wide method, but only for the listed patients. The
        /// company comes from the instance's CompanyID member rather than a parameter, so it must
        /// be set before the call. If the list is empty, the inner join matches nothing and the
        /// dictionary comes back empty.
        /// </summary>
        public IDictionary<int, IList<FOSQDT>> GetFosqInteractions(IList<int> patientIDS)
        {
            IDictionary<int, IList<FOSQDT>> toReturn = new Dictionary<int, IList<FOSQDT>>();

            try
            {
                // The query matches the company-wide one, with an extra inner join on the
                // @PatientIDs table. If a patient ID appears twice in the list, the join returns
                // each answer twice. Because the table's ID column is not selected, DISTINCT
                // collapses those copies before the PIVOT, so the sums are not doubled.
                var stProc = @"SELECT  PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid,
                                    [1] AS Q1,
                                    [2] AS Q2,
                                    [3] AS Q3,
                                    [4] AS Q4,
                                    [5] AS Q5,
                                    [6] AS Q6,
                                    [7] AS Q7,
                                    [8] AS Q8,
                                    [9] AS Q9,
                                    [10] AS Q10,
                                    [11] AS Q11,
                                    [12] AS Q12,
                                    [13] AS Q13,
                                    [14] AS Q14,
                                    [15] AS Q15,
                                    [16] AS Q16,
                                    [17] AS Q17,
                                    [18] AS Q18,
                                    [19] AS Q19,
                                    [20] AS Q20,
                                    [21] AS Q21,
                                    [22] AS Q22,
                                    [23] AS Q23,
                                    [24] AS Q24,
                                    [25] AS Q25,
                                    [26] AS Q26,
                                    [27] AS Q27,
                                    [28] AS Q28,
                                    [29] AS Q29,
                                    [30] AS Q30
                              FROM (SELECT DISTINCT dbo.Interaction.PatientID,
                                            dbo.Interaction.InteractionGUID,
                                            dbo.Interaction.InteractionTypeID,
                                            dbo.Interaction.InteractionTime,
                                            dbo.Interaction.LastUpdateTime,
                                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                            dbo.QuestionnaireTest.QuestionNum,
                                            dbo.QuestionnaireTest.Answer
                                     FROM   dbo.QuestionnaireTest WITH (NOLOCK)
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                        ON QuestionnaireTest.InteractionID = Interaction.InteractionID
                                                        AND Interaction.CompanyID = @CompanyID
                                                        AND Interaction.InteractionTypeID = 3
                                            INNER JOIN @PatientIDs patientIDtable
						                        ON patientIDtable.ID = Interaction.PatientID
      	                                      ) MasterData PIVOT ( SUM(Answer) FOR QuestionNum IN ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12], [13], [14], [15], [16], [17], [18], [19], [20], [21], [22], [23], [24], [25], [26], [27], [28], [29], [30]) ) AS PivotData
                            ORDER BY PatientID, InteractionGUID";

                // The IDs are packed into a DataTable whose column is named "ID", matching the
                // patientIDtable.ID join in the query.
                var patientList = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, stProc))
                {
                    // This uses the instance property CompanyID, not a method argument, so the
                    // result is scoped to whatever company this data-access object holds.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    // This is passed as a table-valued parameter of the database type dbo.GenIDs,
                    // so the DataTable's columns have to fit that type.
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", patientList);
                    using (DataSet ds = DBEncore.GetDataSet(command))
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            var interaction = new FOSQDT();
                            var patID = Utility.GetSafeInt(dr["PatientID"]);
                            interaction.InteractionType2 = (InteractionTypes)(Utility.GetSafeInt(dr["InteractionTypeID"]));
                            interaction.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                            interaction.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                            interaction.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                            interaction.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                            // The helper receives the row with columns Q1..Q30, the same shape as
                            // in the company-wide query.
                            interaction.Questions = PopulateFosqQuestions(dr);

                            IList<FOSQDT> lstFOSQ;
                            bool exist = toReturn.TryGetValue(patID, out lstFOSQ);

                            if (exist)
                            {
                                // Yes, required patient ID exists.
                                toReturn[patID].Add(interaction);

                            }
                            else
                            {
                                // No, required patient ID doesn't exist.
                                lstFOSQ = new List<FOSQDT>();
                                lstFOSQ.Add(interaction);
                                // Rows arrive ordered by PatientID, so each patient's list fills
                                // in InteractionGUID order.
                                toReturn.Add(new KeyValuePair<int, IList<FOSQDT>>(patID, lstFOSQ));
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The message reports the instance CompanyID, which is the value the query used,
                // and does not list the patient IDs.
                throw new DataAccessException("Unable to retrieve fosq interactions for a list of patients in company:" + CompanyID, e);
            }
            return toReturn;
        }
        #endregion

        #region ESS

        /// <summary>
        /// Returns every questionnaire interaction with type ID 40 in the given company, grouped by
        /// patient ID. It follows the same query-and-group pattern as the FOSQ methods, but with
        /// eight question columns.
        /// </summary>
        public IDictionary<int, IList<ESSDT>> GetESSInteractions(int companyId)
        {
            IDictionary<int, IList<ESSDT>> toReturn = new Dictionary<int, IList<ESSDT>>();

            try
            {
                // The PIVOT is limited to question numbers 1..8, so only columns Q1..Q8 exist in
                // the result and answers to higher-numbered questions are dropped. As above,
                // DISTINCT runs before SUM, so repeated identical answer rows are counted once.
                var stProc = @"SELECT  PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid,
                                    [1] AS Q1,
                                    [2] AS Q2,
                                    [3] AS Q3,
                                    [4] AS Q4,
                                    [5] AS Q5,
                                    [6] AS Q6,
                                    [7] AS Q7,
                                    [8] AS Q8
                              FROM (SELECT DISTINCT dbo.Interaction.PatientID,
                                            dbo.Interaction.InteractionGUID,
                                            dbo.Interaction.InteractionTypeID,
                                            dbo.Interaction.InteractionTime,
                                            dbo.Interaction.LastUpdateTime,
                                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                            dbo.QuestionnaireTest.QuestionNum,
                                            dbo.QuestionnaireTest.Answer
                                     FROM   dbo.QuestionnaireTest WITH (NOLOCK)
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                        ON QuestionnaireTest.InteractionID = Interaction.InteractionID
                                                        AND Interaction.CompanyID = @CompanyID
                                                        AND Interaction.InteractionTypeID = 40
  	                                          ) MasterData PIVOT ( SUM(Answer) FOR QuestionNum IN ([1], [2], [3], [4], [5], [6], [7], [8]) ) AS PivotData
                            ORDER BY PatientID, InteractionGUID";

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, stProc))
                {
                    // The argument companyId, not the instance property, filters this overload.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    using (DataSet ds = DBEncore.GetDataSet(command))
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            var interaction = new ESSDT();
                            var patID = Utility.GetSafeInt(dr["PatientID"]);
                            interaction.InteractionType2 = (InteractionTypes)(Utility.GetSafeInt(dr["InteractionTypeID"]));
                            interaction.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                            interaction.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                            interaction.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                            interaction.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                            // This helper must read only Q1..Q8, because the result has no other
                            // question columns.
                            interaction.Questions = PopulateESSQuestions(dr);

                            IList<ESSDT> lstESS;
                            bool exist = toReturn.TryGetValue(patID, out lstESS);

                            if (exist)
                            {
                                // Yes, required patient ID exists.
                                toReturn[patID].Add(interaction);

                            }
                            else
                            {
                                // No, required patient ID doesn't exist.
                                lstESS = new List<ESSDT>();
                                lstESS.Add(interaction);
                                toReturn.Add(new KeyValuePair<int, IList<ESSDT>>(patID, lstESS));
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The partial dictionary is discarded and the original exception is kept as the
                // inner exception.
                throw new DataAccessException("Unable to retrieve ESS interactions for all patients in company: " + companyId, e);
            }
            return toReturn;
        }

        /// <summary>
        /// This overload restricts the type-40 query to the given patients and uses the instance's
        /// CompanyID for the company filter. If the list is empty, the inner join matches nothing
        /// and the result is an empty dictionary.
        /// </summary>
        public IDictionary<int, IList<ESSDT>> GetESSInteractions(IList<int> patientIDS)
        {
            IDictionary<int, IList<ESSDT>> toReturn = new Dictionary<int, IList<ESSDT>>();

            try
            {
                // The query matches the company-wide type-40 query, plus the join on @PatientIDs.
                // If a patient ID is repeated in the list, the duplicate joined rows are removed
                // by DISTINCT before pivoting.
                var stProc = @"SELECT  PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid,
                                    [1] AS Q1,
                                    [2] AS Q2,
                                    [3] AS Q3,
                                    [4] AS Q4,
                                    [5] AS Q5,
                                    [6] AS Q6,
                                    [7] AS Q7,
                                    [8] AS Q8
                              FROM (SELECT DISTINCT dbo.Interaction.PatientID,
                                            dbo.Interaction.InteractionGUID,
                                            dbo.Interaction.InteractionTypeID,
                                            dbo.Interaction.InteractionTime,
                                            dbo.Interaction.LastUpdateTime,
                                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                            dbo.QuestionnaireTest.QuestionNum,
                                            dbo.QuestionnaireTest.Answer
                                     FROM   dbo.QuestionnaireTest WITH (NOLOCK)
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                        ON QuestionnaireTest.InteractionID = Interaction.InteractionID
                                                        AND Interaction.CompanyID = @CompanyID
                                                        AND Interaction.InteractionTypeID = 40
                                            INNER JOIN @PatientIDs patientIDtable
					                            ON patientIDtable.ID = Interaction.PatientID
  	                                          ) MasterData PIVOT ( SUM(Answer) FOR QuestionNum IN ([1], [2], [3], [4], [5], [6], [7], [8]) ) AS PivotData
                            ORDER BY PatientID, InteractionGUID";

                // The table and column names given here have to match the dbo.GenIDs parameter and
                // the patientIDtable.ID join.
                var patientList = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, stProc))
                {
                    // The company filter comes from instance state, so the IDs in patientIDS
                    // cannot pull in interactions from another company.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", patientList);
                    using (DataSet ds = DBEncore.GetDataSet(command))
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            var interaction = new ESSDT();
                            var patID = Utility.GetSafeInt(dr["PatientID"]);
                            interaction.InteractionType2 = (InteractionTypes)(Utility.GetSafeInt(dr["InteractionTypeID"]));
                            interaction.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                            interaction.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                            interaction.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                            interaction.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                            // Rows come in PatientID then InteractionGUID order, so each patient's
                            // list is in GUID order.
                            interaction.Questions = PopulateESSQuestions(dr);

                            IList<ESSDT> lstESS;
                            bool exist = toReturn.TryGetValue(patID, out lstESS);

                            if (exist)
                            {
                                // Yes, required patient ID exists.
                                toReturn[patID].Add(interaction);

                            }
                            else
                            {
                                // No, required patient ID doesn't exist.
                                lstESS = new List<ESSDT>();
                                lstESS.Add(interaction);
                                toReturn.Add(new KeyValuePair<int, IList<ESSDT>>(patID, lstESS));
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The message carries the instance CompanyID that scoped the query.
                throw new DataAccessException("Unable to retrieve ESS interactions for a list of patients in company: " + CompanyID, e);
            }
            return toReturn;
        }
        #endregion

        #region FOSQT

        /// <summary>
        /// Returns every questionnaire interaction with type ID 42 in the given company, grouped by
        /// patient ID and mapped onto ShortFOSQDT. There is no patient-list overload here, so
        /// callers can only fetch the whole company.
        /// </summary>
        public IDictionary<int, IList<ShortFOSQDT>> GetShortFosqInteractions(int companyId)
        {
            IDictionary<int, IList<ShortFOSQDT>> toReturn = new Dictionary<int, IList<ShortFOSQDT>>();

            try
            {
                // The PIVOT covers question numbers 1..10 and yields columns Q1..Q10. With SUM
                // after DISTINCT, one question with answers 1 and 2 yields 3, and two identical
                // answers of 2 yield 2.
                var stProc = @"SELECT  PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid,
                                    [1] AS Q1,
                                    [2] AS Q2,
                                    [3] AS Q3,
                                    [4] AS Q4,
                                    [5] AS Q5,
                                    [6] AS Q6,
                                    [7] AS Q7,
                                    [8] AS Q8,
                                    [9] AS Q9,
                                    [10] AS Q10
                              FROM (SELECT DISTINCT dbo.Interaction.PatientID,
                                            dbo.Interaction.InteractionGUID,
                                            dbo.Interaction.InteractionTypeID,
                                            dbo.Interaction.InteractionTime,
                                            dbo.Interaction.LastUpdateTime,
                                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                            dbo.QuestionnaireTest.QuestionNum,
                                            dbo.QuestionnaireTest.Answer
                                     FROM   dbo.QuestionnaireTest WITH (NOLOCK)
                                            INNER JOIN dbo.Interaction WITH (NOLOCK)
                                                        ON QuestionnaireTest.InteractionID = Interaction.InteractionID
                                                        AND Interaction.CompanyID = @CompanyID
                                                        AND Interaction.InteractionTypeID = 42
  	                                          ) MasterData PIVOT ( SUM(Answer) FOR QuestionNum IN ([1], [2], [3], [4], [5], [6], [7], [8], [9], [10]) ) AS PivotData
                            ORDER BY PatientID, InteractionGUID";

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, stProc))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    using (DataSet ds = DBEncore.GetDataSet(command))
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            var interaction = new ShortFOSQDT();
                            var patID = Utility.GetSafeInt(dr["PatientID"]);
                            interaction.InteractionType2 = (InteractionTypes)(Utility.GetSafeInt(dr["InteractionTypeID"]));
                            interaction.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                            interaction.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                            interaction.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                            interaction.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                            // This uses the ten-question helper, which fits the Q1..Q10 columns
                            // the query produces; a thirty-question helper would look for columns
                            // that do not exist in this result.
                            interaction.Questions = PopulateFosq10Questions(dr);

                            IList<ShortFOSQDT> lstFOSQ;
                            bool exist = toReturn.TryGetValue(patID, out lstFOSQ);

                            if (exist)
                            {
                                // Yes, required patient ID exists.
                                toReturn[patID].Add(interaction);

                            }
                            else
                            {
                                // No, required patient ID doesn't exist.
                                lstFOSQ = new List<ShortFOSQDT>();
                                lstFOSQ.Add(interaction);
                                toReturn.Add(new KeyValuePair<int, IList<ShortFOSQDT>>(patID, lstFOSQ));
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any error is rethrown as a DataAccessException carrying the company ID, with the
                // cause kept as the inner exception.
                throw new DataAccessException("Unable to retrieve Short Fosq interactions for all patients in company: " + companyId, e);
            }
            // This is returned only after every row has been mapped; an empty result comes back as
            // an empty dictionary.
            return toReturn;
        }
        #endregion

    }
}
