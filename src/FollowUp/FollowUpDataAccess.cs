/*
 * Loads and saves Follow Up questionnaires through stored procedures on the DBEncore connection
 * inherited from DALBase. Each load method runs a lookup, moves the reader to its first row and
 * passes it to PopulateFollowUpQuestionnaire. That method reads the header from the first row,
 * fills twelve placeholder questions and applies the answer rows that follow. Save opens one
 * transaction and inserts the interaction, whose output parameters supply the new InteractionID,
 * then one row per question and then the integer score. A failure anywhere rolls the transaction
 * back and is rethrown as DataAccessException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Encore.DataContainers;
using Encore.DAL.Interface;
using Encore.DAL.Interface.FollowUp;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.FollowUp
{
    /// <summary>
    /// Concrete class that implements data access methods for Follow Up.
    /// </summary>
    public class FollowUpDataAccess : DALBase, IFollowUpDataAccess, IDataSave<FollowUpFormData>
    {
        #region Get Methods.
        /// <summary>
        /// Construct new data container from stored procedure
        /// </summary>
        /// <param name="interactionID">interaction ID</param>
        /// <returns>filled FollowUpFormData</returns>
        public FollowUpFormData LoadByInteractionID(int interactionID)
        {
            // Built before the query so the caller always receives an object; when no row comes
            // back it keeps the values the constructor gave it.
            FollowUpFormData data = new FollowUpFormData();
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("GetFollowUpQuestionnaireByInteractionID"))
                {
                    cwrap.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    using (IDataReader dr = DBEncore.GetDataReader(cwrap))
                    {
                        // Positioning on the first row here is what PopulateFollowUpQuestionnaire
                        // expects: it reads header columns without calling Read, then reads the
                        // remaining rows as answers.
                        if (dr.Read())
                        {
                            PopulateFollowUpQuestionnaire(dr, data);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Wraps any failure, from building the command to populating the container; the
                // finally block still calls Disconnect.
                throw new DataAccessException("Could not retrieve FollowUp Questionnaire from Interaction Id.", e);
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
        /// <returns>filled FollowUpFormData</returns>
        public FollowUpFormData LoadByPatientID(int patientID)
        {
            // Same steps as LoadByInteractionID with the lookup keyed by patient; only the first
            // row's header is taken, plus the answer rows after it.
            FollowUpFormData data = new FollowUpFormData();
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("GetFollowUpQuestionnaireByPatientID"))
                {
                    cwrap.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (IDataReader dr = DBEncore.GetDataReader(cwrap))
                    {
                        if (dr.Read())
                        {
                            PopulateFollowUpQuestionnaire(dr, data);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve FollowUp Questionnaire from Patient ID.", e);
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
        /// Calls to insert FollowUp Questionnaire and its related data.
        /// </summary>
        /// <param name="dataContainer">FollowUpFormData object</param>
        /// <param name="username">User name.</param>
        public void Save(FollowUpFormData dataContainer, string username)
        {
            // Order matters: AddInteraction stores the new InteractionID on dataContainer, and
            // both following inserts send that ID, so all three writes belong to the same
            // interaction and the same transaction.
            try
            {
                DBEncore.BeginTransaction();

                AddInteraction(dataContainer, username);
                AddFollowUpQuestions(dataContainer, username);
                AddFollowUpScore(dataContainer, username);

                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                // Undoes whatever inserts already ran before rethrowing, so a failed question or
                // score insert does not leave a partial questionnaire committed; the helper's own
                // DataAccessException is kept as the inner exception.
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert FUF questionnaire.", e);
            }
        }
        #endregion

        #region Helper Methods.
        /// <summary>
        /// Given an IDataReader and a non-null data container, populates data
        /// from IDataReader.
        /// </summary>
        /// <param name="dr">populated IDataReader</param>
        /// <param name="data">empty FollowUpFormData object</param>
        private void PopulateFollowUpQuestionnaire(IDataReader dr, FollowUpFormData data)
        {
            // Does nothing when either argument is null, leaving the container untouched.
            if (data != null && dr != null)
            {
                // Header values come from the row the caller already advanced to; each column goes
                // through a Utility.GetSafe helper, and these names must match both lookup
                // procedures.
                data.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                data.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                data.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                data.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                data.LastUpdateTime = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                data.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
                // Unlike FOSQ, the Follow Up score is read as an int, matching the Int parameter
                // used when it is saved.
                data.Score = Utility.GetSafeInt(dr["FollowUpScore"]);

                data.QuestionnaireType = QuestionnaireTypes.FollowUp; // this value isn't stored in the database
                // Clearing before filling keeps a reused container from collecting questions from
                // an earlier load.
                data.Questions.Clear();

                // load default questions
                for (int i = 1; i <= 12; i++)
                {
                    // Twelve placeholders, numbered 1 to 12 inclusive, each with only its number
                    // set, so a question with no stored answer still appears in the list.
                    Question q = new Question();
                    q.QuestionNumber = i;
                    data.Questions.Add(q);
                }

                // Every row after the header row is read as one answered question; any QuestionNum
                // or Answer on the header row itself is never read.
                while (dr.Read()) // load question data
                {
                    Question q = new Question();
                    q.QuestionNumber = Utility.GetSafeInt(dr["QuestionNum"]);
                    q.Answer = Utility.GetSafeInt(dr["Answer"]);

                    // The database answer is added only when RemoveQuestionNumber returns true for
                    // its number; otherwise the row is dropped.
                    if (data.RemoveQuestionNumber(q.QuestionNumber))
                        data.Questions.Add(q);
                }

                // Called last, once the header and the questions are complete.
                data.MarkOld();
            }
        }

        /// <summary>
        /// Calls stored procedure to insert Interaction.
        /// </summary>
        /// <param name="fuf">FollowUpFormData object to be inserted.</param>
        /// <param name="userName">User name used for inserting.</param>
        private void AddInteraction(FollowUpFormData fuf, string userName)
        {
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("InsertInteraction"))
                {
                    cwrap.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    // The InteractionType enum value is sent as SmallInt and must fit that range.
                    cwrap.AddInParameter("@InteractionTypeID", SqlDbType.SmallInt, (int) fuf.InteractionType);
                    cwrap.AddInParameter("@PatientID", SqlDbType.Int, fuf.PatientID);

                    // A CreatedByPersonID of zero or less is sent as NULL rather than as that
                    // number.
                    if (fuf.CreatedByPersonID > 0)
                        cwrap.AddInParameter("@CreatedBy", SqlDbType.Int, fuf.CreatedByPersonID);
                    else
                        cwrap.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);

                    // An empty GUID is sent as NULL; the GUID actually stored comes back through
                    // @InteractionGUIDout.
                    if (fuf.InteractionGUID == Guid.Empty)
                        cwrap.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                    else
                        cwrap.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, fuf.InteractionGUID);

                    // A date that Utility.IsSqlDateTime rejects is sent as NULL, since SQL
                    // Server's datetime cannot represent dates before 1753, such as
                    // DateTime.MinValue.
                    if (Utility.IsSqlDateTime(fuf.InteractionTime))
                        cwrap.AddInParameter("@InteractionTime", SqlDbType.DateTime, fuf.InteractionTime);
                    else
                        cwrap.AddInParameter("@InteractionTime", SqlDbType.DateTime, DBNull.Value);

                    if (Utility.IsSqlDateTime(fuf.LastUpdateTime))
                        cwrap.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, fuf.LastUpdateTime);
                    else
                        cwrap.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);

                    // Output sizes 4 and 16 match the byte widths of int and uniqueidentifier.
                    cwrap.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    cwrap.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cwrap);

                    // Replaces the container's ID and GUID with the procedure's output; the
                    // question and score inserts that follow in Save use this InteractionID.
                    fuf.InteractionID = Utility.GetSafeInt(cwrap.GetParameterValue("InteractionID"));
                    fuf.InteractionGUID = Utility.GetSafeGuid(cwrap.GetParameterValue("@InteractionGUIDout"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert interaction", e);
            }

        }

        /// <summary>
        /// Calls stored procedure to insert Follow Up Questions.
        /// </summary>
        /// <param name="fuf">FollowUpFormData object to be inserted.</param>
        /// <param name="userName">User name used for inserting.</param>
        private void AddFollowUpQuestions(FollowUpFormData fuf, string userName)
        {
            try
            {
                // Each question gets its own command and procedure call within Save's transaction;
                // a container from PopulateFollowUpQuestionnaire starts with 12 placeholders, so
                // its save issues one call per entry left in that list.
                foreach (Question q in fuf.Questions)
                {
                    using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        cwrap.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        cwrap.AddInParameter("@PatientID", SqlDbType.Int, fuf.PatientID);
                        cwrap.AddInParameter("@InteractionID", SqlDbType.Int, fuf.InteractionID);
                        // Question number and answer are sent as TinyInt, so both must be between
                        // 0 and 255.
                        cwrap.AddInParameter("@QuestionNum", SqlDbType.TinyInt, q.QuestionNumber);
                        cwrap.AddInParameter("@Answer", SqlDbType.TinyInt, q.Answer);

                        DBEncore.ExecuteNonQuery(cwrap);
                    }
                }
            }
            catch (System.Exception e)
            {
                // The first failing insert ends the loop; rows written before it remain pending
                // until Save rolls back.
                throw new DataAccessException("Could not insert FUF questions", e);
            }
        }

        /// <summary>
        /// Calls stored procedure to insert Follow Up score.
        /// </summary>
        /// <param name="fuf">FollowUpFormData object to be inserted.</param>
        /// <param name="userName">User name used for inserting.</param>
        private void AddFollowUpScore(FollowUpFormData fuf, string userName)
        {
            try
            {
                using (ISqlCommandWrapper cwrap = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    cwrap.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cwrap.AddInParameter("@PatientID", SqlDbType.Int, fuf.PatientID);
                    cwrap.AddInParameter("@InteractionID", SqlDbType.Int, fuf.InteractionID);
                    // The integer Score is sent as Int, so it is stored exactly as held, unlike
                    // the Real score of FOSQ.
                    cwrap.AddInParameter("@Score", SqlDbType.Int, fuf.Score);

                    DBEncore.ExecuteNonQuery(cwrap);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert FUF score", e);
            }
        }
        #endregion
    }
}
