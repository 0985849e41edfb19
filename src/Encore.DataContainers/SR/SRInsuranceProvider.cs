/*
 * Resupply settings of one insurance plan within a company: its ids and names, an enable flag, its
 * own resupply cycle, a Medicare marker, and flags choosing which supply questions are asked.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRInsuranceProvider
    {
        public int CompanyID { get; set; }

        public int InsuranceProviderID { get; set; }

        public Guid InsuranceProviderGUID { get; set; }

        public string InsuranceProviderName { get; set; }

        public string PlanName { get; set; }

        public string ProviderPlan { get; set; }

        public bool SREnabled { get; set; }

        /// <summary>
        /// This cycle is per plan, while SRCompany holds a company-wide one; nothing here says
        /// which applies.
        /// </summary>
        public int ResupplyCycle { get; set; }

        public bool IsMedicareProvider { get; set; }

        public bool AskUnopenedSupplies { get; set; }

        public bool AskGenericSupplyQuestion { get; set; }

        public bool AskSpecificSupplyQuestion { get; set; }

        public bool AskMaskHeadgearQuestion { get; set; }

        public bool AskCushionPillowQuestion { get; set; }

        public bool AskTubingQuestion { get; set; }

        public bool AskFilterQuestion { get; set; }
    }
}
