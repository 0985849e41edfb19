/*
 * The order itself without patient details: ids, owning company and patient, outreach and mask
 * GUIDs, status, type, dates and note.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SROrderInfo
    {
        /// <summary>
        /// A long here, unlike the int OrderID of SROrder.
        /// </summary>
        public long OrderID { get; set; }

        public Guid OrderGUID { get; set; }

        public int CompanyID { get; set; }

        public int PatientID { get; set; }

        public Guid PatientOutreachGUID { get; set; }

        public Guid MaskGuid { get; set; }

        public int OrderStatusID { get; set; }

        public DateTime OrderDate { get; set; }

        public DateTime OrderFullfillmentDate { get; set; }

        public string OrderNote { get; set; }

        public int OrderTypeID { get; set; }
    }
}
