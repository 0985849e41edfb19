using System.Collections.Generic;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// A saved view of a grid: which of its columns show, over the grid's settings.
    /// </summary>
    public class GridView
    {
        public GridView()
        {
            Columns = new List<string>();
            SortExpressions = new List<string>();
        }

        public int GridViewID { get; set; }

        public int GridViewOwner { get; set; }

        public string GridViewName { get; set; }

        public GridViewType GridViewType { get; set; }

        public GridSettings Settings { get; set; }

        public List<string> Columns { get; set; }

        /// <summary>
        /// Sort expressions over the grid's field names, e.g. "City DESC".
        /// </summary>
        public List<string> SortExpressions { get; set; }

        /// <summary>
        /// A Dynamic LINQ filter over the grid's field names, e.g. "State == \"PA\"".
        /// </summary>
        public string FilterExpression { get; set; }

        public static string GetDefaultGridViewName(string gridName)
        {
            return GridSettings.Factory(gridName).DefaultViewName;
        }

        /// <summary>
        /// The built-in view (id 0) of the grid: all its columns.
        /// </summary>
        public static GridView GetDefaultGridView(string gridName)
        {
            GridSettings settings = GridSettings.Factory(gridName);
            return new GridView
            {
                GridViewName = settings.DefaultViewName,
                GridViewType = GridViewType.Default,
                Settings = settings,
                Columns = new List<string>(settings.Columns)
            };
        }
    }
}
