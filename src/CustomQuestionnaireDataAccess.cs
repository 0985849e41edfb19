/*
 * Reads and writes custom questionnaire templates and their questions through stored procedures.
 * It turns result rows into CustomQuestionnaire and CustomQuestion objects, and turns question
 * lists back into a table parameter. Every public method follows the same path: create a command
 * by procedure name, add parameters, run it through DBEncore, map any rows, and wrap any exception
 * in a DataAccessException that carries the method's key input. Username and CompanyID come from
 * inherited members and go with most calls, so they must be set before a method runs.
 * SaveQuestionnaireTemplate relies on GetQuestionsDataTable to write questions in the same columns
 * GetTemplateQuestions reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
    public class CustomQuestionnaireDataAccess : SqlServer.Contract.DALBase, ICustomQuestionnaireDataAccess
    {
        public CustomQuestionnaireDataAccess()
            : base()
        {
        }

        /// <summary>
        /// Lists the templates the procedure returns for one patient and the current user. Only ID,
        /// Title and Version are filled, and the other properties keep their defaults. An empty
        /// result gives an empty list, never null.
        /// </summary>
        public IList<CustomQuestionnaire> GetActiveTemplates(int patientID)
        {
            IList<CustomQuestionnaire> customQuestionnaires = new List<CustomQuestionnaire>();

            try
            {
                using (ISqlCommandWrapper dbCmd = DBEncore.CreateCommand("GetActiveTemplatesByPatientID"))
                {
                    dbCmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbCmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    // The table is disposed when this block ends, but each value is first copied
                    // into a new CustomQuestionnaire, so the returned objects do not depend on it.
                    using (DataTable questionnaires = DBEncore.GetDataTable(dbCmd))
                    {
                        foreach (DataRow questionnaire in questionnaires.Rows)
                        {
                            CustomQuestionnaire c = new CustomQuestionnaire();
                            // Each mapped column name must match what the procedure returns. A
                            // missing name makes the DataRow indexer throw ArgumentException,
                            // which the catch below wraps.
                            c.ID = Utility.GetSafeInt(questionnaire["QuestionnaireTemplateID"]);
                            c.Title = Utility.GetSafeString(questionnaire["TemplateName"]);
                            c.Version = Utility.GetSafeInt(questionnaire["TemplateVersion"]);
                            customQuestionnaires.Add(c);
                        }                        
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one during row mapping, is rethrown as
                // DataAccessException with the original as inner exception. Rows mapped before the
                // failure are dropped with the list.
                throw new DataAccessException("CustomQuestionnaireDataAccess: Error in GetActiveTemplatesByPatientID for patient: " + patientID.ToString(), ex);
            }

            return customQuestionnaires;
        }


        /// <summary>
        /// Lists the templates returned for the current user with the fuller field set: active
        /// flag, author, creation date and whether data exists, besides ID, title and version.
        /// </summary>
        public IList<CustomQuestionnaire> GetQuestionnaireTemplates()
        {
            IList<CustomQuestionnaire> customQuestionnaires = new List<CustomQuestionnaire>();

            try
            {
                using (ISqlCommandWrapper dbCmd = DBEncore.CreateCommand("GetQuestionnaireTemplates"))
                {
                    dbCmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);

                    using (DataTable questionnaires = DBEncore.GetDataTable(dbCmd))
                    {
                        foreach (DataRow questionnaire in questionnaires.Rows)
                        {
                            CustomQuestionnaire c = new CustomQuestionnaire();
                            c.Active = Utility.GetSafeBoolean(questionnaire["IsActive"]);
                            // CreatedBy is filled from the ModifiedBy column, the same column
                            // SaveQuestionnaireTemplate writes CreatedBy into.
                            c.CreatedBy = Utility.GetSafeString(questionnaire["ModifiedBy"]);
                            c.DateCreated = Utility.GetSafeDateTime(questionnaire["DateCreated"]);
                            c.HasData = Utility.GetSafeBoolean(questionnaire["HasData"]);
                            c.ID = Utility.GetSafeInt(questionnaire["QuestionnaireTemplateID"]);
                            c.Title = Utility.GetSafeString(questionnaire["TemplateName"]);
                            c.Version = Utility.GetSafeInt(questionnaire["TemplateVersion"]);
                            customQuestionnaires.Add(c);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("CustomQuestionnaireDataAccess: Error in GetQuestionnaireTemplates for user : " + this.Username,  ex);
            }
            
            return customQuestionnaires;
        }


        /// <summary>
        /// Sends a template's header fields and its whole question list in one procedure call, so
        /// the two travel together.
        /// </summary>
        public void SaveQuestionnaireTemplate(CustomQuestionnaire customQuestionnaire, IList<CustomQuestion> questions)
        {
            try
            {
                using (ISqlCommandWrapper dbCmd = DBEncore.CreateCommand("SaveQuestionnaireTemplate"))
                {
                    // A null questions list makes the foreach in GetQuestionsDataTable throw, and
                    // the catch below turns that into DataAccessException.
                    DataTable dtQuestions = GetQuestionsDataTable(questions);

                    dbCmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, this.CompanyID);

                    // An ID of zero or less leaves @QuestionnaireTemplateID out of the call
                    // altogether. For example, ID 0 sends only company, name, status, author and
                    // questions.
                    if (customQuestionnaire.ID > 0)
                    {
                        dbCmd.AddInParameter("@QuestionnaireTemplateID", SqlDbType.Int, customQuestionnaire.ID);
                    }

                    dbCmd.AddInParameter("@TemplateName", SqlDbType.VarChar, customQuestionnaire.Title);
                    dbCmd.AddInParameter("@IsActive", SqlDbType.Bit, customQuestionnaire.Active);
                    dbCmd.AddInParameter("@ModifiedBy", SqlDbType.NVarChar, customQuestionnaire.CreatedBy);

                    // The questions go as one table parameter under the type name udtQuestions,
                    // carrying the five columns GetQuestionsDataTable defines.
                    dbCmd.AddInParameter("@tblQuestions", "udtQuestions", dtQuestions);

                    DBEncore.ExecuteNonQuery(dbCmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("CustomQuestionnaireDataAccess: Error in SaveQuestionnaire. Company ID was : " + this.CompanyID, ex);
            }
        }


        /// <summary>
        /// Loads the questions of one template in the order the procedure returns them;
        /// QuestionOrderID becomes Number.
        /// </summary>
        public IList<CustomQuestion> GetTemplateQuestions(int questionnaireTemplateID)
        {
            IList<CustomQuestion> questions = new List<CustomQuestion>();

            try
            {
                using (ISqlCommandWrapper dbCmd = DBEncore.CreateCommand("GetQuestionsByTemplateID"))
                {
                    dbCmd.AddInParameter("@QuestionnaireTemplateID", SqlDbType.Int, questionnaireTemplateID);

                    using (DataTable questionList = DBEncore.GetDataTable(dbCmd))
                    {
                        foreach (DataRow question in questionList.Rows)
                        {
                            CustomQuestion q = new CustomQuestion();
                            q.ID = Utility.GetSafeInt(question["QuestionID"]);
                            q.Number = Utility.GetSafeInt(question["QuestionOrderID"]);
                            q.QuestionnaireID = Utility.GetSafeInt(question["QuestionnaireTemplateID"]);
                            q.Required = Utility.GetSafeBoolean(question["IsRequired"]);
                            q.Text = Utility.GetSafeString(question["QuestionText"]);
                            // The integer is cast straight to the enum, so an ID with no matching
                            // member still converts without error; for example, 99 becomes
                            // (CustomQuestionType)99.
                            q.Type = (CustomQuestionType)Utility.GetSafeInt(question["QuestionTypeID"]);
                            questions.Add(q);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("CustomQuestionnaireDataAccess: Error in GetQuestions. Questionnaire template id was : " + questionnaireTemplateID, ex);
            }

            return questions;
        }

        /// <summary>
        /// Changes only a template's active flag, sending user and company along with the id and
        /// the new state.
        /// </summary>
        public void UpdateQuestionnaireTemplateStatus(int questionnaireTemplateID, bool active)
        {
            try
            {
                using (ISqlCommandWrapper dbCmd = DBEncore.CreateCommand("SaveQuestionnaireStatus"))
                {
                    dbCmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    dbCmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, this.CompanyID);
                    dbCmd.AddInParameter("@QuestionnaireTemplateID", SqlDbType.Int, questionnaireTemplateID);
                    dbCmd.AddInParameter("@IsActive", SqlDbType.Bit, active);

                    DBEncore.ExecuteNonQuery(dbCmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("CustomQuestionnaireDataAccess: Error in UpdateQuestionnaireStatus. Questionnaire template id : " + questionnaireTemplateID, ex);
            }
        }

        /// <summary>
        /// Builds an in-memory table with columns QuestionID, QuestionOrderID, QuestionText,
        /// IsRequired and QuestionTypeID, one row per question in list order. The caller receives
        /// the table, and the attribute silences the analyzer rule about disposing it before it
        /// leaves scope.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable GetQuestionsDataTable(IList<CustomQuestion> questions)
        {
            DataTable dt = new DataTable("udtQuestions");
            dt.Columns.Add(new DataColumn("QuestionID", typeof(int)));
            dt.Columns.Add(new DataColumn("QuestionOrderID", typeof(int)));
            dt.Columns.Add(new DataColumn("QuestionText", typeof(string)));
            dt.Columns.Add(new DataColumn("IsRequired", typeof(bool)));
            dt.Columns.Add(new DataColumn("QuestionTypeID", typeof(int)));

            foreach (CustomQuestion question in questions)
            {
                DataRow dr = dt.NewRow();
                dr["QuestionID"] = question.ID;
                dr["QuestionOrderID"] = question.Number;
                dr["QuestionText"] = question.Text;
                dr["IsRequired"] = question.Required;
                // The enum is stored as its integer value, the reverse of the cast
                // GetTemplateQuestions applies when reading QuestionTypeID.
                dr["QuestionTypeID"] = (int)question.Type;
                dt.Rows.Add(dr);
            }

            return dt;
        }
    }
}
