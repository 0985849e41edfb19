/*
 * Lists physician specialties by their stored number. Each member carries a Description attribute
 * with the text to show for it. None (0) shows as "Not specified". Other is 99, which leaves 8 to
 * 98 unnamed.
 */
using System.ComponentModel;

namespace Encore.DataContainers.People
{
    public enum PhysicianSpecialty
    {
        [Description("Not specified")]
        None = 0,
        [Description("Sleep Medicine")]
        SleepMedicine = 1,
        [Description("Pulmonology")]
        Pulmonology = 2,
        [Description("Neurology")]
        Neurology = 3,
        [Description("Cardiology")]
        Cardiology = 4,
        [Description("Otolaryngology")]
        Otolaryngology = 5,
        [Description("Internal Medicine")]
        InternalMedicine = 6,
        [Description("Family Practice")]
        FamilyPractice = 7,
        [Description("Other")]
        Other = 99
    }
}
