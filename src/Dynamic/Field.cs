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

        public string Path { get; set; }
    }
}
