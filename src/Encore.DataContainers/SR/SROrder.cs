/*
 * An order flattened together with the patient it is for: patient identity, address and insurance,
 * the outreach GUID, order status, type, dates and note, and the mask ordered.
 */
using System;

namespace Encore.DataContainers.SR
{
    /// <summary>
    /// An order with the patient it is for.
    /// </summary>
    public class SROrder
    {
        public DateTime BirthDate { get; set; }

        public string HomePhone { get; set; }

        /// <summary>
        /// The patient is identified three ways here, by PatientGUID, PatientID and the string
        /// PatientUUID; nothing in this type ties them together.
        /// </summary>
        public Guid PatientGUID { get; set; }

        public int PatientID { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientLastName { get; set; }

        public string PatientMiddleName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        public string PatientUUID { get; set; }

        public string OfficeName { get; set; }

        public string PrimaryInsuranceProviderName { get; set; }

        public string PrimaryInsurancePlanName { get; set; }

        public DateTime SetupDate { get; set; }

        /// <summary>
        /// These three and PhysicianAppointment are nullable, so each can be unset as well as true
        /// or false; SROrderInfo carries none of them.
        /// </summary>
        public bool? ClinicalNotification { get; set; }

        public bool? KitRequest { get; set; }

        public bool? PatientInfoChanged { get; set; }

        public Guid PatientOutreachGUID { get; set; }

        public DateTime OrderDate { get; set; }

        /// <summary>
        /// OrderID is an int here but a long in SROrderInfo, so copying from that type needs a
        /// narrowing cast.
        /// </summary>
        public int OrderID { get; set; }

        public Guid OrderGUID { get; set; }

        public string OrderNote { get; set; }

        public int OrderStatusID { get; set; }

        /// <summary>
        /// OrderFullfillmentDate is a plain DateTime, so an order without one still holds a value,
        /// DateTime.MinValue by default.
        /// </summary>
        public DateTime OrderFullfillmentDate { get; set; }

        public int OrderTypeID { get; set; }

        public string Mask { get; set; }

        public Guid MaskGuid { get; set; }

        public bool Billable { get; set; }

        public int InsuranceProviderID { get; set; }

        public bool IsObtedex { get; set; }

        public bool? PhysicianAppointment { get; set; }
    }
}
