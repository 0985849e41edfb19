/*
 * Reads and changes a company's features: single features are switched on or off by tag, a whole
 * feature set is assigned by id, and the company's current set can be read back. GetFeatureSets
 * lists every set to choose from.
 */
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    public interface IFeatureSetDataAccess
    {
        IList<DALFeature> GetCompanyFeatures(int companyId);

        IList<DALFeatureSet> GetFeatureSets();

        void EnableCompanyFeature(int companyId, string featureTag);

        void DisableCompanyFeature(int companyId, string featureTag);

        void SetCompanyFeatureSet(int companyId, int featureSetId);

        DALFeatureSet GetCompanyFeatureSet(int companyId);

        bool CompanyIsLPPR(int companyId);
    }
}
