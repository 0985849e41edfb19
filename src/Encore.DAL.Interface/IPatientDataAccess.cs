using System;

namespace Encore.DAL.Interface
{
    public interface IPatientDataAccess
    {
        Guid GetPatientGUIDByID(int patientId);
    }
}
