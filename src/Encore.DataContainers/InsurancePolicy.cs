/*
 * Holds one person's coverage under an insurance plan: the plan, the group and policy ids, who
 * holds the policy, and how the person is related to that holder.
 */
namespace Encore.DataContainers
{
    public class InsurancePolicy
    {
        /// <summary>
        /// Starts with a new empty plan, so InsurancePlan is not null until a caller replaces it.
        /// </summary>
        public InsurancePolicy()
            : this(new InsurancePlan())
        {
        }

        public InsurancePolicy(InsurancePlan plan)
        {
            InsurancePlan = plan;
        }

        public InsurancePlan InsurancePlan { get; set; }

        public string GroupId { get; set; }

        public string PolicyId { get; set; }

        public string HolderName { get; set; }

        public string RelationshipToHolder { get; set; }
    }
}
