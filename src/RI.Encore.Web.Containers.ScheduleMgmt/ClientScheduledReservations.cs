/*
 * Holds one client's upload reservations for a single date. The constructor fixes the date and
 * starts an empty list, and each Add call appends one timeslot's granted and used counts
 * unchecked, so duplicate timeslots are kept.
 */
using System;
using System.Collections.Generic;

namespace RI.Encore.Web.Containers.ScheduleMgmt
{
    /// <summary>
    /// A client's upload reservations on one day: per timeslot, how many uploads were granted and used.
    /// </summary>
    public class ClientScheduledReservations
    {
        public ClientScheduledReservations(DateTime date)
        {
            Date = date;
            Reservations = new List<Reservation>();
        }

        public DateTime Date { get; private set; }

        /// <summary>
        /// The setter is private, but callers can still change the list itself.
        /// </summary>
        public IList<Reservation> Reservations { get; private set; }

        public void Add(int timeslot, int quantityGranted, int quantityUsed)
        {
            Reservations.Add(new Reservation { Timeslot = timeslot, QuantityGranted = quantityGranted, QuantityUsed = quantityUsed });
        }

        public class Reservation
        {
            public int Timeslot { get; set; }

            public int QuantityGranted { get; set; }

            public int QuantityUsed { get; set; }
        }
    }
}
