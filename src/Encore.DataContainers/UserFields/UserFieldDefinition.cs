/*
 * Describes a user-defined field: its key, label, default value, optional length limits, required
 * flag, the kind of record it belongs to and its allowed values.
 */
using System.Collections.Generic;

namespace Encore.DataContainers.UserFields
{
    public class UserFieldDefinition
    {
        public UserFieldDefinition()
        {
            // Starts empty, not null, so callers can add values at once.
            ListOfValues = new List<object>();
        }

        public string Key { get; set; }

        public string Label { get; set; }

        public object DefaultValue { get; set; }

        public int? MaximumLength { get; set; }

        public int? MinimumLength { get; set; }

        public bool IsRequired { get; set; }

        public UserFieldDefinitionEntity ParentEntity { get; set; }

        public IList<object> ListOfValues { get; set; }
    }
}
