/*
 * Reads and writes ESS questionnaires through stored procedures on the DBEncore connection. The
 * two load methods run a lookup procedure, fill a new ESSData from the reader through
 * PopulateESSQuestionnaire, and call Disconnect in a finally block. Save runs three private
 * writers inside one transaction. AddInteraction goes first because it writes the interaction ID
 * and GUID back onto the container, and AddESSQuestions and AddESSScore then both send that
 * interaction ID. Failures in each step are wrapped in DataAccessException, and Save rolls the
 * transaction back.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using Encore.DAL.Interface.ESS;
using Encore.DataContainers;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.ESS
{
    /// <summary>
    /// This class supoorts the persistence of ESS questionnaires.
    /// </summary>
    public class ESSDataAccess : DALBase, IESSDataAccess
    {
        public ESSDataAccess()
        {
        }

        /// <summary>
        /// Load ESS from Interaction ID.
        /// </summary>
        /// <param name="interactionID"></param>
        /// <returns></returns>
        public ESSData LoadByInteractionID(int interactionID)
        {
            // When the procedure returns no row, this default container is returned unchanged, so
            // callers get an empty ESSData rather than null.
            ESSData ess = new ESSData();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetESSQuestionnaireByInteractionID"))
                {
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        if (dr.Read())
                        {
                            PopulateESSQuestionnaire(dr, ess);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one raised while reading columns, surfaces as
                // DataAccessException with the original as its inner exception.
                throw new DataAccessException("Could not retrieve ESS Questionnaire from Interaction ID.", ex);
            }
            finally
            {
                // Runs after both success and failure, so Disconnect is called whether the read
                // completes or throws.
                DBEncore.Disconnect();
            }

            return ess;
        }

        /// <summary>
        /// Load ESS from Patient ID.
        /// </summary>
        /// <param name="patientID"></param>
        /// <returns></returns>
        public ESSData LoadByPatientID(int patientID)
        {
            // As with the interaction lookup, no matching row leaves this default container to be
            // returned.
            ESSData ess = new ESSData();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetESSQuestionnaireByPatientID"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        if (dr.Read())
                        {
                            PopulateESSQuestionnaire(dr, ess);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve ESS Questionnaire from PatientID.", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return ess;
        }

        /// <summary>
        /// Saves ESS.
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="username"></param>
        public void Save(ESSData dataContainer, string username)
        {
            try
            {                
                // All three writes share this transaction, so if a later step throws, the
                // interaction row is not committed without its answers and score.
                DBEncore.BeginTransaction();
                
                //Logic to add/update to interactions table
                AddInteraction(dataContainer, username);

                //Logic to add/update to questionnaire table
                AddESSQuestions(dataContainer, username);

                //Logic to add/update to questionnaireSummary table
                AddESSScore(dataContainer, username);

                // Reached only when all three steps have returned. The order above matters because
                // AddInteraction sets ess.InteractionID, which the other two send as
                // @InteractionID.
                DBEncore.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                // The private writers already wrap their errors in DataAccessException, so the
                // exception thrown here usually holds another DataAccessException as its inner
                // exception.
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert ESS questionnaire.", ex);
            }           
        }

        /// <summary>
        /// Expects the reader to sit on its first row. The header fields and score come from that
        /// row, and each later row supplies one question number and answer. Does nothing when
        /// either argument is null.
        /// </summary>
        private void PopulateESSQuestionnaire(IDataReader dr, ESSData data)
        {
            if (data != null && dr != null)
            {
                data.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                data.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                data.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                data.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                data.LastUpdateTime = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                data.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);

                data.Score = Utility.GetSafeInt(dr["ESSScore"]);

                data.QuestionnaireType = QuestionnaireTypes.ESS;
                // Clearing first means a refill does not keep questions from an earlier load of
                // the same container.
                data.Questions.Clear();

                //Load pre-defined questions 
                for (int i = 1; i <= 8; i++)
                {
                    // Seeds questions 1 to 8 with no answer set, so a questionnaire that has fewer
                    // answer rows in the database still carries entries numbered 1 to 8.
                    Question question = new Question();
                    question.QuestionNumber = i;
                    data.Questions.Add(question);
                }

                // Continues from the current row, so the first row, already used for the header
                // fields, is not read as a question here.
                while (dr.Read())
                {
                    Question question = new Question();
                    question.QuestionNumber = Utility.GetSafeInt(dr["QuestionNum"]);
                    question.Answer = Utility.GetSafeInt(dr["Answer"]);

                    // A row's question is appended only when RemoveQuestionNumber returns true for
                    // its number. For example, a row with QuestionNum 3 and Answer 2 is added only
                    // if that call succeeds for 3; otherwise the row is dropped.
                    if (data.RemoveQuestionNumber(question.QuestionNumber))
                    {
                        data.Questions.Add(question);
                    }
                }

                data.MarkOld();
            }
        }

        #region Private Methods

        /// <summary>
        /// Checks if ESS questionnaire exists in the interactions table and calls stored
        /// procedure to make record updates (if questionnaire exists) or insert new record.
        /// Ess will be updated with InteractionID and InteractionGUID returned.
        /// </summary>
        /// <param name="ess"></param>
        /// <param name="userName"></param>
        private void AddInteraction(ESSData ess, string userName)
        {
            try
            {
                // Calls InsertInteraction with the container's identity and times. The procedure's
                // outputs then overwrite ess.InteractionID and ess.InteractionGUID, so Save
                // changes the caller's object.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertInteraction"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@InteractionTypeID", SqlDbType.SmallInt, (int)ess.InteractionType);
                    command.AddInParameter("@PatientID", SqlDbType.Int, ess.PatientID);

                    // A CreatedByPersonID of zero or below is sent as SQL NULL instead of as a
                    // person ID.
                    if (ess.CreatedByPersonID > 0)
                    {
                        command.AddInParameter("@CreatedBy", SqlDbType.Int, ess.CreatedByPersonID);
                    }
                    else
                    {
                        command.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
                    }

                    // Guid.Empty is sent as NULL, and any other GUID is passed to the procedure as
                    // is.
                    if (ess.InteractionGUID == Guid.Empty)
                    {
                        command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                    }
                    else
                    {
                        command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, ess.InteractionGUID);
                    }

                    // Dates that Utility.IsSqlDateTime rejects are sent as NULL rather than as a
                    // value for SqlDbType.DateTime.
                    if (Utility.IsSqlDateTime(ess.InteractionTime))
                    {
                        command.AddInParameter("@InteractionTime", SqlDbType.DateTime, ess.InteractionTime);
                    }
                    else
                    {
                        command.AddInParameter("@InteractionTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    if (Utility.IsSqlDateTime(ess.LastUpdateTime))
                    {
                        command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, ess.LastUpdateTime);
                    }
                    else
                    {
                        command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }
                   
                    // The output sizes are 4 bytes for the int ID and 16 bytes for the
                    // uniqueidentifier.
                    command.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    command.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);
                  
                    //Update interaction table
                    DBEncore.ExecuteNonQuery(command);

                    //Update ESS
                    ess.InteractionID = Utility.GetSafeInt(command.GetParameterValue("InteractionID"));
                    // GetSafeInt and GetSafeGuid convert the returned outputs into the container's
                    // ID and GUID, which AddESSQuestions and AddESSScore send next.
                    ess.InteractionGUID = Utility.GetSafeGuid(command.GetParameterValue("@InteractionGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                // Save wraps this exception once more in its own DataAccessException.
                throw new DataAccessException("Could not insert interaction", ex);
            }
        }

        /// <summary>
        /// Calls stored procedure to make record updates (if an ESS questionnaire exists) 
        /// or insert a new record.
        /// </summary>
        /// <param name="ess"></param>
        /// <param name="userName"></param>
        private void AddESSQuestions(ESSData ess, string userName)
        {
            try
            {
                // Makes one InsertQuestionnaireTest call per question in the list, all inside
                // Save's transaction. A loaded questionnaire seeded with eight questions therefore
                // leads to eight calls.
                foreach (Question question in ess.Questions)
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        command.AddInParameter("@PatientID", SqlDbType.Int, ess.PatientID);
                        command.AddInParameter("@InteractionID", SqlDbType.Int, ess.InteractionID);
                        command.AddInParameter("@QuestionNum", SqlDbType.TinyInt, question.QuestionNumber);
                        // QuestionNumber and Answer are both sent as TinyInt, which holds values
                        // from 0 to 255.
                        command.AddInParameter("@Answer", SqlDbType.TinyInt, question.Answer);

                        DBEncore.ExecuteNonQuery(command);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert ESS questions", ex);
            }
        }

        /// <summary>
        /// Calls stored procedure to make record updates (if an ESS questionnaire exists) 
        /// or insert a new record.
        /// </summary>
        /// <param name="ess"></param>
        /// <param name="userName"></param>
        private void AddESSScore(ESSData ess, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@PatientID", SqlDbType.Int, ess.PatientID);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, ess.InteractionID);
                    // The score is sent as it is stored on the container; nothing here recomputes
                    // it from the answers.
                    command.AddInParameter("@Score", SqlDbType.Int, ess.Score);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert ESS score", ex);
            }
        }

        #endregion


    }
}
