/*
 * Order counts for one calendar month, identified by year and month, split into new, total,
 * cancelled, complete, pending and patient-action orders.
 */
namespace Encore.DataContainers.SR
{
    public class SRMonthlyOrderStatistics
    {
        public int OrderYear { get; set; }

        public int OrderMonth { get; set; }

        public int NewOrders { get; set; }

        public int TotalOrders { get; set; }

        public int CancelledOrders { get; set; }

        public int CompleteOrders { get; set; }

        public int PendingOrders { get; set; }

        public int PatientActionOrders { get; set; }
    }
}
