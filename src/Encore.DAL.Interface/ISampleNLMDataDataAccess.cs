/*
 * Returns patient search results for sample data through one parameterless call.
 */
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    public interface ISampleNLMDataDataAccess
    {
        IList<PatientSearchResults> GetSampleDataPatientSearch();
    }
}
