using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// A grid's configuration: its id, name, default view name and columns. Load replaces the
    /// process-wide set that Factory hands out.
    /// </summary>
    public class GridSettings
    {
        private static IDictionary<string, GridSettings> _grids = new Dictionary<string, GridSettings>();

        public GridSettings()
        {
            Columns = new List<string>();
        }

        public int GridSettingsID { get; set; }

        public string GridName { get; set; }

        public string DefaultViewName { get; set; }

        public List<string> Columns { get; set; }

        [XmlIgnore]
        public IList<GridColumnSettings> ColumnSettings
        {
            get { return Columns.Select(GridColumnSettings.Get).Where(c => c != null).ToList(); }
        }

        /// <summary>
        /// Reads &lt;GridSettingsConfig&gt;&lt;Grid ID=".." Name=".." DefaultView=".."&gt;&lt;Column Name=".."/&gt;...&lt;/Grid&gt;...&lt;/GridSettingsConfig&gt;.
        /// </summary>
        public static void Load(string xml)
        {
            Dictionary<string, GridSettings> grids = new Dictionary<string, GridSettings>();
            foreach (XElement grid in XElement.Parse(xml).Elements("Grid"))
            {
                GridSettings settings = new GridSettings
                {
                    GridSettingsID = (int)grid.Attribute("ID"),
                    GridName = (string)grid.Attribute("Name"),
                    DefaultViewName = (string)grid.Attribute("DefaultView")
                };
                settings.Columns.AddRange(grid.Elements("Column").Select(c => (string)c.Attribute("Name")));
                grids[settings.GridName] = settings;
            }

            _grids = grids;
        }

        /// <summary>
        /// The loaded settings of the grid; throws KeyNotFoundException for a grid not loaded.
        /// </summary>
        public static GridSettings Factory(string gridName)
        {
            GridSettings settings;
            if (!_grids.TryGetValue(gridName, out settings))
            {
                throw new KeyNotFoundException("No grid settings loaded for " + gridName + ".");
            }

            return settings;
        }
    }
}
