using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A patient interaction; new and dirty until it is loaded from or saved to the database.
    /// </summary>
    public class InteractionData
    {
        public int InteractionID { get; set; }

        public Guid InteractionGUID { get; set; }

        public int PatientID { get; set; }

        public InteractionTypes InteractionType { get; set; }

        public DateTime InteractionTime { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public int CreatedByPersonID { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public InteractionData()
        {
            IsNew = true;
            IsDirty = true;
        }

        public void MarkClean()
        {
            IsDirty = false;
        }

        public void MarkOld()
        {
            IsNew = false;
        }
    }
}
