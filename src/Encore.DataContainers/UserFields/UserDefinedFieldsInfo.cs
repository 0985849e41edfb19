using System;

namespace Encore.DataContainers.UserFields
{
    /// <summary>
    /// A user-defined field as a grid column: its field name, label and key.
    /// </summary>
    public class UserDefinedFieldsInfo
    {
        public string Field { get; set; }

        public string Label { get; set; }

        public Guid UniqueID { get; set; }
    }
}
