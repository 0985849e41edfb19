/*
 * Supplies lookup lists: insurance providers, contact types and reasons, clinicians, sleep labs,
 * physicians, gender and marital status, masks, humidifiers, accessories and reminder groups. Most
 * come back as GenericListItem lists. The Complete variants return full Office or Physician
 * objects, and the mask, humidifier and accessory lists come as EncorePair<int, string> entries.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;

namespace Encore.DAL.Interface
{
    public interface IListDataAccess
    {
        IList<GenericListItem> GetInsuranceProviders();

        IList<GenericListItem> GetContactTypeList();

        IList<GenericListItem> GetContactReasonList();

        /// <summary>
        /// Takes a user name, while GetPhysicians takes either nothing or a company id.
        /// </summary>
        IList<Physician> GetAllPhysiciansForCompanyList(string username);

        IList<GenericListItem> GetClinicians();

        List<GenericListItem> GetSleepLabs();

        List<Office> GetCompleteSleepLabs();

        List<Physician> GetCompletePhysicians();

        IList<GenericListItem> GetPhysicians();

        IList<GenericListItem> GetPhysicians(int companyId);

        IList<GenericListItem> GetGenderList();

        IList<GenericListItem> GetMaritalStatusList();

        /// <summary>
        /// Takes the user as an integer id, where the other user-scoped call here takes a name.
        /// </summary>
        IList<GenericListItem> GetPatientsByUser(int uid);

        IList<EncorePair<int, string>> GetAllMasks(int companyId);

        IList<EncorePair<int, string>> GetAllHumidifiers(int companyID);

        IList<EncorePair<int, string>> GetAllAccessories(int companyID);

        /// <summary>
        /// Generic lists are selected by ListTypes; GetActiveListItems is the active-only
        /// counterpart, and SetListItem writes an item back under its list type.
        /// </summary>
        IList<EncoreListItem> GetListItems(ListTypes listType);

        IList<EncoreListItem> GetActiveListItems(ListTypes listType);

        void SetListItem(EncoreListItem item, ListTypes listType);

        IList<ReminderGroup> GetReminderGroupsByCompany(int companyID);
    }
}
