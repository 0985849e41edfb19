using System;
using System.Data;
using Encore.DataContainers;
using Encore.DAL.Interface.ShortFOSQ;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.DAL.Interface;

namespace Encore.DAL.SQLServer.ShortFOSQ
{
    /// <summary>
    /// Provides access to the Short FOSQ Questionnaire information in the Encore database
    /// </summary>
	public class ShortFOSQDataAccess : DALBase, IShortFOSQDataAccess, IDataSave<ShortFOSQData>
	{
        #region IShortFOSQDataAccess Members
        /// <summary>
		/// Retrieve a ShortFOSQ questionnaire's information.
		/// </summary>
		/// <param name="interactionID">ID of questionnaire to retrieve.</param>
		/// <returns>ShortFOSQData for the specified interaction.</returns>
		public ShortFOSQData LoadByInteractionID(int interactionID)
		{
			try
			{
				// If no row matches, the caller gets a new empty ShortFOSQData rather than null.
				ShortFOSQData shortfosqData = new ShortFOSQData();

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetShortFOSQQuestionnaireByInteractionID"))
				{
					cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        // The first Read positions the reader on the header row. The populate
                        // method then keeps reading the answer rows from that same reader.
                        if (dr.Read())
                        {
                            this.PopulateShortFOSQQuestionnaire(dr, shortfosqData);
                        }
                    } // end using dr
				} // end using cmd

				return shortfosqData;
			}
			catch (System.Exception e)
			{
				// The rollback runs even though no transaction was started here. It only affects a
				// transaction the caller may have opened on DBEncore.
				DBEncore.RollbackTransaction();
				throw new DataAccessException("Could not load ShortFOSQ questionnaire.", e);
			}
			finally
			{
                DBEncore.Disconnect();
			}
        } // end LoadByInteractionID(int)

        /// <summary>
        /// Retrieve a ShortFOSQ questionnaire's information.
        /// </summary>
        /// <param name="patientID">ID of patient with questionnaire to retrieve.</param>
        /// <returns>ShortFOSQData for the given patient.</returns>
        public ShortFOSQData LoadByPatientID(int patientID)
        {
			try
			{
				ShortFOSQData shortfosqData = new ShortFOSQData();

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetShortFOSQQuestionnaireByPatientID"))
				{
					cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        if (dr.Read())
                        {
                            this.PopulateShortFOSQQuestionnaire(dr, shortfosqData);
                        }
                    } // end using dr
                } // end using cmd

				return shortfosqData;
			}
			catch (System.Exception e)
			{
				DBEncore.RollbackTransaction();
				throw new DataAccessException("Could not load ShortFOSQ questionnaire.", e);
			}
			finally
			{
                DBEncore.Disconnect();
			}
        } // end LoadByPatientID(int)

        /// <summary>
        /// Adds a short FOSQ
        /// </summary>
        /// <param name="dataContainer">Short FOSQ data to insert</param>
        /// <param name="username">Name of the user</param>
        public void Save(ShortFOSQData dataContainer, string username)
        {
            try
            {
                // The interaction is inserted first because its output sets InteractionID, and the
                // question and score inserts depend on that ID. All three steps commit or roll
                // back together.
                DBEncore.BeginTransaction();
                this.AddInteraction(dataContainer, username);
                this.AddShortFOSQQuestions(dataContainer, username);
                this.AddShortFOSQScore(dataContainer, username);
                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert ShortFOSQ questionnaire.", e);
            }
        } // end Save(ShortFOSQData, string)

        /// <summary>
        /// Populates Short FOSQ data container with an IDataReader's data
        /// </summary>
        /// <param name="dr">IDataReader containing Short FOSQ Information</param>
        /// <param name="data">Populated Short FOSQ container</param>
        private void PopulateShortFOSQQuestionnaire(IDataReader dr, ShortFOSQData data)
        {
			try
			{
				// If either argument is null, the container is left exactly as it was.
				if (data != null && dr != null)
				{
					data.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
					data.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
					data.PatientID = Utility.GetSafeInt(dr["PatientID"]);
					data.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
					data.LastUpdateTime = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
					data.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
					data.Score = Utility.GetSafeDouble(dr["ShortFOSQScore"]);
					data.QuestionnaireType = QuestionnaireTypes.ShortFOSQ;

					// Slots 1 to 10 are created with no answers first. Each answer row then
					// replaces its slot, so any question without a row keeps a blank entry.
					data.Questions.Clear();
					for (int i = 1; i <= 10; i++)
					{
						Question question = new Question();
						question.QuestionNumber = i;
						data.Questions.Add(question);
					}

					// This loop continues from the header row the caller already read, so the
					// header row itself is not read again as an answer.
					while (dr.Read())
					{
						Question question = new Question();
						question.QuestionNumber = Utility.GetSafeInt(dr["QuestionNum"]);
						question.Answer = Utility.GetSafeInt(dr["Answer"]);

						// An answer is added only when RemoveQuestionNumber reports that it
						// removed an entry. Answers whose number is outside the slots, or
						// repeated, are dropped.
						if (data.RemoveQuestionNumber(question.QuestionNumber))
						{
							data.Questions.Add(question);
						}
					}

					// MarkOld runs only after the container is filled.
					data.MarkOld();
				}
			}
			catch (System.Exception e)
			{
				throw new DataAccessException("Could not populate ShortFosq questionnaire", e);
			}
        } // end PopulateShortFOSQQuestionnaire(IDataReader, ShortFOSQData)

        /// <summary>
        /// Add interaction to database for a Short FOSQ
        /// </summary>
        /// <param name="shortfosq">Short FOSQ's interaction</param>
        /// <param name="userName">Name of user adding</param>
        private void AddInteraction(ShortFOSQData shortfosq, string userName)
        {
			try
			{
				using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertInteraction"))
				{
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@InteractionTypeID", SqlDbType.SmallInt, (int)shortfosq.InteractionType);
					cmd.AddInParameter("@PatientID", SqlDbType.Int, shortfosq.PatientID);

					// A creator ID of zero or less is sent as NULL.
					if (shortfosq.CreatedByPersonID > 0)
					{
						cmd.AddInParameter("@CreatedBy", SqlDbType.Int, shortfosq.CreatedByPersonID);
					}
					else
					{
						cmd.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
					}

					// An empty GUID is sent as NULL, and the generated GUID is read back from
					// @InteractionGUIDout.
					if (shortfosq.InteractionGUID == Guid.Empty)
					{
						cmd.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
					}
					else
					{
						cmd.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, shortfosq.InteractionGUID);
					}

					// Times outside the range of SQL datetime, such as DateTime.MinValue, are sent
					// as NULL instead of causing an overflow.
					if (Utility.IsSqlDateTime(shortfosq.InteractionTime))
					{
						cmd.AddInParameter("@InteractionTime", SqlDbType.DateTime, shortfosq.InteractionTime);
					}
					else
					{
						cmd.AddInParameter("@InteractionTime", SqlDbType.DateTime, DBNull.Value);
					}

					if (Utility.IsSqlDateTime(shortfosq.LastUpdateTime))
					{
						cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, shortfosq.LastUpdateTime);
					}
					else
					{
						cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
					}

					cmd.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
					cmd.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

					DBEncore.ExecuteNonQuery(cmd);

					// The ID is read by the name "InteractionID", without the @ prefix that was
					// used when the parameter was added.
					shortfosq.InteractionID = Utility.GetSafeInt(cmd.GetParameterValue("InteractionID"));
					shortfosq.InteractionGUID = Utility.GetSafeGuid(cmd.GetParameterValue("@InteractionGUIDout"));
				}
			}
			catch (System.Exception e)
			{
				throw new DataAccessException("Could not insert interaction", e);
			}
        } // end AddInteraction(ShortFOSQData, string)

        /// <summary>
        /// Add a Short FOSQ's questions to database
        /// </summary>
        /// <param name="shortfosq">Short FOSQ whose questions are needed for insert</param>
        /// <param name="userName">Name of user adding</param>
        private void AddShortFOSQQuestions(ShortFOSQData shortfosq, string userName)
        {
            try
            {
                // One insert call is made for each question, including the blank slots that
                // PopulateShortFOSQQuestionnaire adds.
                foreach (Question question in shortfosq.Questions)
                {
                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        cmd.AddInParameter("@PatientID", SqlDbType.Int, shortfosq.PatientID);
                        cmd.AddInParameter("@InteractionID", SqlDbType.Int, shortfosq.InteractionID);
                        // QuestionNum and Answer are sent as TinyInt, so values outside 0–255 will
                        // fail when the command executes.
                        cmd.AddInParameter("@QuestionNum", SqlDbType.TinyInt, question.QuestionNumber);
                        cmd.AddInParameter("@Answer", SqlDbType.TinyInt, question.Answer);

                        DBEncore.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert ShortFOSQ questions", e);
            }
        } // end AddShortFOSQQuestions(ShortFOSQData, string)

        /// <summary>
        /// Add Short FOSQ score to database
        /// </summary>
        /// <param name="shortfosq">Short FOSQ with score to insert</param>
        /// <param name="userName">Name of user adding</param>
        private void AddShortFOSQScore(ShortFOSQData shortfosq, string userName)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, shortfosq.PatientID);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, shortfosq.InteractionID);
                    // The score is a double but is stored as Real, so it loses precision beyond
                    // single precision.
                    cmd.AddInParameter("@Score", SqlDbType.Real, shortfosq.Score);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert ShortFOSQ score", e);
            }
        } // end AddShortFOSQScore(ShortFOSQData, string)
        #endregion
	} // end ShortFOSQDataAccess
} // end Encore.DAL.SQLServer.ShortFOSQ
