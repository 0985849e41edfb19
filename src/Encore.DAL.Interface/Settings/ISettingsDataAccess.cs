/*
 * Declares grid settings storage: supported grids, grid views per grid and view type, company
 * default views, and user-defined fields for grid settings.
 */
using System.Collections.Generic;
using Encore.DataContainers.Settings;
using Encore.DataContainers.UserFields;

namespace Encore.DAL.Interface.Settings
{
    public interface ISettingsDataAccess
    {
        IList<NLMSupportedGrids> GetSupportedGrids();

        bool LoadGridSettings();

        IDictionary<int, string> GetGridViewList(string GridName);

        IDictionary<int, string> GetGridViewList(string GridName, GridViewType ViewType);

        /// <summary>
        /// The company default is read and set per supported grid as an int view ID, the same type
        /// that GetGridView and DeleteGridView take.
        /// </summary>
        int GetCompanyGridViewDefault(NLMSupportedGrids nlmSupportedGrid);

        void SetCompanyGridViewDefault(NLMSupportedGrids nlmSupportedGrid, int viewID);

        GridView GetGridView(int gridViewID);

        /// <summary>
        /// Returns an int, the same type as the view IDs the other methods take.
        /// </summary>
        int ModifyGridView(GridView gridView);

        bool DeleteGridView(int gridViewID);

        GridSettings GetGridSettings(string GridName);

        GridView GetDefaultGridView(string GridName);

        IList<UserDefinedFieldsInfo> GetUserDefindedFieldsForGridSettings();
    }
}
