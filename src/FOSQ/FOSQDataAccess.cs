/*
 * Loads and saves FOSQ questionnaires through stored procedures on the DBEncore connection
 * inherited from DALBase. Both load methods run one lookup procedure and pass the reader, already
 * on its first row, to PopulateFOSQQuestionnaire. That method takes header fields from the first
 * row and answers from the rows after it, on top of a preset list of questions 1 to 30. Save runs
 * three inserts in one transaction. The interaction goes first, because its output parameters set
 * InteractionID on the container, then one insert per question and finally the score, both keyed
 * by that new ID. Failures are rethrown as DataAccessException with the original as the inner
 * exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Encore.DataContainers;
using Encore.DAL.Interface;
using Encore.DAL.Interface.FOSQ;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.FOSQ
{
    /// <summary>
    /// Concrete class that implements data access methods for FOSQ.
    /// </summary>
    public class FOSQDataAccess : DALBase, IFOSQDataAccess, IDataSave<FOSQData>
    {
        #region Get Methods.
        /// <summary>
        /// Construct new data container from stored procedure
        /// </summary>
        /// <param name="interactionID">interaction ID</param>
        /// <returns>filled FOSQData</returns>
        public FOSQData LoadByInteractionID(int interactionID)
        {
            // Created before the query, so the caller gets a non-null container even when the
            // procedure returns no row; in that case its fields stay as the constructor set them.
            FOSQData data = new FOSQData();
            try
            {
                // The using block disposes only the command; DBEncore.Disconnect in the finally
                // block deals with the connection.
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("GetFOSQQuestionnaireByInteractionID"))
                {
                    cwrap.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    using (IDataReader dr = DBEncore.GetDataReader(cwrap))
                    {
                        // This first Read is required because PopulateFOSQQuestionnaire reads the
                        // header columns from the current row and then calls Read itself for the
                        // question rows, so it must receive a reader already positioned on the
                        // first row.
                        if (dr.Read())
                        {
                            PopulateFOSQQuestionnaire(dr, data);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure, whether in the command, the reader or population, surfaces as
                // DataAccessException, and the finally block still calls Disconnect before the
                // exception leaves.
                throw new DataAccessException("Could not retrieve FOSQ Questionnaire from Interaction ID.", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return data;
        }

        /// <summary>
        /// Construct new data container from stored procedure
        /// </summary>
        /// <param name="patientID">patient ID</param>
        /// <returns>filled FOSQData</returns>
        public FOSQData LoadByPatientID(int patientID)
        {
            // Same flow as LoadByInteractionID, but the procedure is keyed by patient; only the
            // header of the first row read is used, whatever else follows it.
            FOSQData data = new FOSQData();
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("GetFOSQQuestionnaireByPatientID"))
                {
                    cwrap.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (IDataReader dr = DBEncore.GetDataReader(cwrap))
                    {
                        if (dr.Read())
                        {
                            PopulateFOSQQuestionnaire(dr, data);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve FOSQ Questionnaire from PatientID.", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return data;
        }
        #endregion

        #region Save Methods.
        /// <summary>
        /// Calls to insert FOSQ Questionnaire and its related data.
        /// </summary>
        /// <param name="dataContainer">FOSQData object</param>
        /// <param name="username">User name.</param>
        public void Save(FOSQData dataContainer, string username)
        {
            // The three inserts must run in this order inside one transaction. AddInteraction
            // writes the new InteractionID back onto dataContainer, and the question and score
            // inserts pass that ID, so running either of them earlier would send the container's
            // previous ID.
            try
            {
                DBEncore.BeginTransaction();

                AddInteraction(dataContainer, username);
                AddFOSQQuestions(dataContainer, username);
                AddFOSQScore(dataContainer, username);

                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                // A failure in any step, already wrapped by the helper that raised it, rolls back
                // every insert made so far in this transaction; the helper's DataAccessException
                // becomes the inner exception of the one thrown here.
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert FOSQ questionnaire.", e);
            }
        }
        #endregion
        
        #region Helper Methods.
        /// <summary>
        /// Given an IDataReader and a non-null data container, populates data
        /// from IDataReader.
        /// </summary>
        /// <param name="dr">populated IDataReader</param>
        /// <param name="data">empty FOSQData object</param>
        private void PopulateFOSQQuestionnaire(IDataReader dr, FOSQData data)
        {
            // A null container or reader makes this a no-op rather than an error, and data is left
            // as it was.
            if (data != null && dr != null)
            {
                // Header columns come from the row the caller already read, and each is converted
                // through a Utility.GetSafe helper, so these column names must match the result of
                // both lookup procedures.
                data.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                data.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                data.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                data.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                data.LastUpdateTime = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                data.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
                data.Score = Utility.GetSafeDouble(dr["FOSQScore"]);

                data.QuestionnaireType = QuestionnaireTypes.FOSQ; // this value isn't stored in the database
                // Clearing first stops a second population of the same container from stacking
                // questions on top of an earlier load.
                data.Questions.Clear();

                // load default questions
                for (int i = 1; i < 31; i++)
                {
                    // Placeholders for questions 1 to 30 (the loop stops before 31), each with
                    // only its number set, so the list has an entry for a question even when the
                    // database returned no answer for it.
                    Question q = new Question();
                    q.QuestionNumber = i;
                    data.Questions.Add(q);
                }

                // Each further row is one answered question; the first row's own QuestionNum and
                // Answer, if it carries them, are never read, because the caller's Read already
                // consumed that row for the header.
                while (dr.Read()) // load question data
                {
                    Question q = new Question();
                    q.QuestionNumber = Utility.GetSafeInt(dr["QuestionNum"]);
                    q.Answer = Utility.GetSafeInt(dr["Answer"]);

                    // A database row is added only when RemoveQuestionNumber returns true for its
                    // number; when it returns false the row is discarded and the list gains
                    // nothing for it.
                    if (data.RemoveQuestionNumber(q.QuestionNumber))
                        data.Questions.Add(q);
                }

                // Called only after the header and every question have been set.
                data.MarkOld();
            }
        }

        /// <summary>
        /// Calls stored procedure to insert Interaction.
        /// </summary>
        /// <param name="fosq">FOSQData object to be inserted.</param>
        /// <param name="userName">User name used for inserting.</param>
        private void AddInteraction(FOSQData fosq, string userName)
        {
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("InsertInteraction"))
                {
                    cwrap.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    // The InteractionType enum is cast to int and sent as SmallInt, so its value
                    // has to fit -32768 to 32767.
                    cwrap.AddInParameter("@InteractionTypeID", SqlDbType.SmallInt, (int) fosq.InteractionType);
                    cwrap.AddInParameter("@PatientID", SqlDbType.Int, fosq.PatientID);

                    // A CreatedByPersonID of zero or below is treated as unknown and sent as NULL.
                    if (fosq.CreatedByPersonID > 0)
                        cwrap.AddInParameter("@CreatedBy", SqlDbType.Int, fosq.CreatedByPersonID);
                    else
                        cwrap.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);

                    // An empty GUID is sent as NULL; whatever GUID the procedure ends up storing
                    // is read back through @InteractionGUIDout.
                    if (fosq.InteractionGUID == Guid.Empty)
                        cwrap.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                    else
                        cwrap.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, fosq.InteractionGUID);

                    // Dates that Utility.IsSqlDateTime rejects go out as NULL instead of being
                    // bound to a DateTime parameter; SQL Server's datetime type cannot hold dates
                    // before 1753, such as DateTime.MinValue.
                    if (Utility.IsSqlDateTime(fosq.InteractionTime))
                        cwrap.AddInParameter("@InteractionTime", SqlDbType.DateTime, fosq.InteractionTime);
                    else
                        cwrap.AddInParameter("@InteractionTime", SqlDbType.DateTime, DBNull.Value);

                    if (Utility.IsSqlDateTime(fosq.LastUpdateTime))
                        cwrap.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, fosq.LastUpdateTime);
                    else
                        cwrap.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);

                    // Sizes 4 and 16 are the byte widths of int and uniqueidentifier.
                    cwrap.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    cwrap.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cwrap);

                    // Overwrites the container's ID and GUID with what the procedure produced;
                    // AddFOSQQuestions and AddFOSQScore rely on this new InteractionID.
                    fosq.InteractionID = Utility.GetSafeInt(cwrap.GetParameterValue("InteractionID"));
                    fosq.InteractionGUID = Utility.GetSafeGuid(cwrap.GetParameterValue("@InteractionGUIDout"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert interaction", e);
            }

        }

        /// <summary>
        /// Calls stored procedure to insert FOSQ Questions.
        /// </summary>
        /// <param name="fosq">FOSQData object to be inserted.</param>
        /// <param name="userName">User name used for inserting.</param>
        private void AddFOSQQuestions(FOSQData fosq, string userName)
        {
            try
            {
                // One procedure call per question, each with its own command, all inside Save's
                // transaction. A container filled by PopulateFOSQQuestionnaire starts from 30
                // placeholders, so saving it issues a call for each entry left in its list.
                foreach (Question q in fosq.Questions)
                {
                    using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        cwrap.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        cwrap.AddInParameter("@PatientID", SqlDbType.Int, fosq.PatientID);
                        cwrap.AddInParameter("@InteractionID", SqlDbType.Int, fosq.InteractionID);
                        // QuestionNum and Answer are sent as TinyInt, so each must lie between 0
                        // and 255; an unanswered placeholder sends whatever Answer value Question
                        // holds by default.
                        cwrap.AddInParameter("@QuestionNum", SqlDbType.TinyInt, q.QuestionNumber);
                        cwrap.AddInParameter("@Answer", SqlDbType.TinyInt, q.Answer);

                        DBEncore.ExecuteNonQuery(cwrap);
                    }
                }
            }
            catch (System.Exception e)
            {
                // The first failing question stops the loop; inserts already made stay pending
                // until Save rolls the transaction back.
                throw new DataAccessException("Could not insert FOSQ questions", e);
            }
        }

        /// <summary>
        /// Calls stored procedure to insert FOSQ score.
        /// </summary>
        /// <param name="fosq">FOSQData object to be inserted.</param>
        /// <param name="userName">User name used for inserting.</param>
        private void AddFOSQScore(FOSQData fosq, string userName)
        {
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    cwrap.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cwrap.AddInParameter("@PatientID", SqlDbType.Int, fosq.PatientID);
                    cwrap.AddInParameter("@InteractionID", SqlDbType.Int, fosq.InteractionID);
                    // The double Score is sent as Real, a single-precision type, so the stored
                    // value can carry fewer significant digits than the one in memory.
                    cwrap.AddInParameter("@Score", SqlDbType.Real, fosq.Score);

                    DBEncore.ExecuteNonQuery(cwrap);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert FOSQ score", e);
            }
        }
        #endregion
    }
}
