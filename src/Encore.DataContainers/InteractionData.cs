using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One patient interaction (a row of the Interaction table); new until MarkOld says it was loaded.
    /// </summary>
    public abstract class InteractionData
    {
        protected InteractionData()
        {
            IsNew = true;
        }

        public int InteractionID { get; set; }

        public Guid InteractionGUID { get; set; }

        public int PatientID { get; set; }

        public DateTime InteractionTime { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public int CreatedByPersonID { get; set; }

        public abstract InteractionTypes InteractionType { get; }

        public bool IsNew { get; private set; }

        /// <summary>
        /// Marks the object as loaded from the database.
        /// </summary>
        public void MarkOld()
        {
            IsNew = false;
        }
    }
}
