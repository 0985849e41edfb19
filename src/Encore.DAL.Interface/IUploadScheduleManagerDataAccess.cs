/*
 * Declares reservation data for upload scheduling: reading a client's reservations by token and
 * date, finding a free time slot from a start slot and date, and recording upload quantity and
 * size against a slot.
 */
using System;
using RI.Encore.Web.Containers.ScheduleMgmt;

namespace Encore.DAL.Interface
{
    public interface IUploadScheduleManagerDataAccess
    {
        void RecordReservationUsage(string identifier, int timeSlotId, int quantityUploaded, DateTime scheduledStart, DateTime actualTime, int sizeInBytesOfUpload);

        ClientScheduledReservations GetClientReservations(string tokenValue, DateTime date);

        bool HasHighPriorityJobsToDo(int highPriorityMax, string machineID);

        void FindReservationSlot(string identifier, bool highPriorityRequest, int startTimeSlot, DateTime startDate, out int foundTimeSlot, out DateTime foundDate);
    }
}
