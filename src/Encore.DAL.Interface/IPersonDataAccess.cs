/*
 * Reads a person's data by id, updates it with a bool result, and maps a person Guid to its id.
 */
using System;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    public interface IPersonDataAccess
    {
        PersonData GetPersonData(int personId);

        bool UpdatePersonData(PersonData personData);

        int GetPersonIDByGuid(Guid personGuid);
    }
}
