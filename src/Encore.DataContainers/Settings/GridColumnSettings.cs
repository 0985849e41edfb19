using System.Collections.Generic;
using System.Xml.Linq;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// One configurable grid column; Load replaces the process-wide set.
    /// </summary>
    public class GridColumnSettings
    {
        private static IDictionary<string, GridColumnSettings> _columns = new Dictionary<string, GridColumnSettings>();

        public string Name { get; set; }

        public string Header { get; set; }

        /// <summary>
        /// Reads &lt;GridColumnSettingsConfig&gt;&lt;Column Name=".." Header=".."/&gt;...&lt;/GridColumnSettingsConfig&gt;.
        /// </summary>
        public static void Load(string xml)
        {
            Dictionary<string, GridColumnSettings> columns = new Dictionary<string, GridColumnSettings>();
            foreach (XElement column in XElement.Parse(xml).Elements("Column"))
            {
                GridColumnSettings settings = new GridColumnSettings { Name = (string)column.Attribute("Name"), Header = (string)column.Attribute("Header") };
                columns[settings.Name] = settings;
            }

            _columns = columns;
        }

        /// <summary>
        /// The loaded column of the name, or null.
        /// </summary>
        public static GridColumnSettings Get(string name)
        {
            GridColumnSettings settings;
            return _columns.TryGetValue(name, out settings) ? settings : null;
        }
    }
}
