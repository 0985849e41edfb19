/*
 * Sets, reads and removes PCM logos for companies and offices; logos go in as byte arrays but come
 * back typed as object.
 */
namespace Encore.DAL.Interface
{
    public interface IPCMDataAccess
    {
        void UpdateCompanyPCMLogo(int companyID, byte[] pcmLogo);

        object GetCompanyPCMLogo(int companyID);

        void RemoveCompanyPCMLogo(int companyID);

        void SetOfficePCMLogo(int officeID, byte[] pcmLogo);

        object GetOfficePCMLogo(int officeID);

        void RemoveOfficePCMLogo(int officeID);
    }
}
