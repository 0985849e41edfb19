/*
 * Describes one version of a company's questionnaire template: title, version number, active flag,
 * creator, creation date and a HasData flag.
 */
using System;

namespace Encore.DataContainers.CustomQuestionnaire
{
    /// <summary>
    /// A questionnaire template a company defines.
    /// </summary>
    public class CustomQuestionnaire
    {
        public int ID { get; set; }

        public string Title { get; set; }

        public int Version { get; set; }

        public bool Active { get; set; }

        public string CreatedBy { get; set; }

        public DateTime DateCreated { get; set; }

        public bool HasData { get; set; }
    }
}
