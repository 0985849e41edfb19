using System.Collections.Generic;
using System.Linq;

namespace Encore.DataContainers
{
    /// <summary>
    /// A questionnaire interaction: its answered questions, one per question number.
    /// </summary>
    public abstract class QuestionnaireData : InteractionData
    {
        protected QuestionnaireData()
        {
            Questions = new List<Question>();
        }

        public QuestionnaireTypes QuestionnaireType { get; set; }

        public string Name { get; set; }

        public IList<Question> Questions { get; private set; }

        /// <summary>
        /// Removes the question with that number when exactly one is held; returns whether it did.
        /// </summary>
        public bool RemoveQuestionNumber(int questionNumber)
        {
            List<Question> matches = Questions.Where(q => q.QuestionNumber == questionNumber).ToList();
            if (matches.Count != 1)
            {
                return false;
            }

            return Questions.Remove(matches[0]);
        }
    }
}
