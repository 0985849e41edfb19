namespace Dynamic
{
    /// <summary>
    /// Where a grid field lives in a LINQ query: its member path, e.g. "ContactInformationTbl.City".
    /// </summary>
    public class Field
    {
        public Field(string path)
        {
            Path = path;
        }

        /// <summary>
        /// A field shown as one expression (e.g. a built full name) and sorted by others, e.g.
        /// "PatientLastName ASC,PatientFirstName ASC".
        /// </summary>
        public Field(string path, string sortPath)
            : this(path)
        {
            SortPath = sortPath;
        }

        public string Path { get; set; }

        /// <summary>
        /// The ORDER BY list to sort the field by; null when the field sorts by its path.
        /// </summary>
        public string SortPath { get; set; }
    }
}
