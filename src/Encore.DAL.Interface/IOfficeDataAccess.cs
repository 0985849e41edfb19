/*
 * Maps an office id to its Guid or its company id, and a person id to an office id.
 */
using System;

namespace Encore.DAL.Interface
{
    public interface IOfficeDataAccess
    {
        Guid GetOfficeGuidById(int officeId);

        int GetCompanyIdByOfficeId(int officeId);

        int GetOfficeIdByPersonId(int personId);
    }
}
